using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyreTo;
using Seltetec.clases;
using VBDataStruct;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// A legacy test file opened by the app: File_ebd reads it, and listaEnsayos holds one
    /// Ensayo_extended per test of the file, in the file's order, each with its decoded
    /// SectorViewer.
    /// </summary>
    public class IO_Landabex
    {
        public FILE_ebd File_ebd { get; private set; }

        public List<Ensayo_extended> listaEnsayos { get; private set; }

        public IO_Landabex()
        {
            File_ebd = new FILE_ebd(this);
            listaEnsayos = new List<Ensayo_extended>();
        }

        /// <summary>
        /// Reads the file and decodes every test of it. The tests were recorded by the CYMEVIA-500
        /// (the HAD_CON_GEN instrument), so they are decoded with its gains.
        /// </summary>
        public Error Load(string _filepath)
        {
            listaEnsayos.Clear();
            Error error = File_ebd.Load(_filepath);
            if (error.IsOk)
            {
                for (short n = 0; n < File_ebd.sector.NEnsayos; n++)
                {
                    SectorViewer viewer = new SectorViewer();
                    viewer.SetValuesAsCYMEVIA500();
                    if (File_ebd.EEPromLoaded)
                    {
                        viewer.G_V_REF = File_ebd.eeprom.GVref;
                        viewer.GI_TRIP = File_ebd.eeprom.GITrip;
                        viewer.GI_CLOSE = File_ebd.eeprom.GIClose;
                    }
                    viewer.SectorData = File_ebd.sector;
                    viewer.TestSelected = n;
                    viewer.TagEnsayo = File_ebd.sector.Ensayo[n];
                    viewer.ProcesaDatos();

                    Ensayo_extended ensayo = new Ensayo_extended(File_ebd.sector.Ensayo[n]);
                    ensayo.Model = 500;
                    ensayo.SectorviewerOwner = viewer;
                    listaEnsayos.Add(ensayo);
                }
            }
            return error;
        }

        /// <summary>
        /// The test file written by HAD_CON_GEN.ExportarDatos: one quoted "Ln: NNN - XX XX ..." line
        /// per 128-byte page, the allocation table on page 255, then the "EEPRom" line.
        /// </summary>
        public class FILE_ebd
        {
            public string filepath = string.Empty;
            public HAD_CON_GEN.Sector sector;
            public HAD_CON_GEN.EEProm eeprom;
            public bool EEPromLoaded;
            public IO_Landabex IO_Landabex_Owner;

            public FILE_ebd(IO_Landabex _owner)
            {
                IO_Landabex_Owner = _owner;
            }

            /// <summary>
            /// Loads the allocation table, then each test's pages in table order. A file without
            /// the table, or whose pages do not decode, is not a test file.
            /// </summary>
            public Error Load(string _filepath)
            {
                Error error = new Error();
                filepath = _filepath;
                try
                {
                    List<string> lineas = File.ReadAllLines(_filepath).Select(l => l.Trim().Trim('"')).ToList();
                    Dictionary<int, string> paginas = new Dictionary<int, string>();
                    string datosEEProm = string.Empty;
                    foreach (string linea in lineas)
                    {
                        if (linea.StartsWith("Ln: "))
                            paginas[int.Parse(linea.Substring(4, 3))] = linea;
                        else if (linea.StartsWith("EEPRom "))
                            datosEEProm = linea.Substring(7);
                    }
                    if (!paginas.ContainsKey(255))
                        throw new InvalidDataException();

                    sector = new HAD_CON_GEN.Sector();
                    sector.Inicializa();
                    sector.LoadFat(paginas[255]);
                    List<string> tests = new List<string>();
                    for (int n = 0; n < sector.NEnsayos; n++)
                    {
                        for (int p = sector.Fat[n, 0]; p <= sector.Fat[n, 1]; p++)
                            tests.Add(paginas[p]);
                    }
                    sector.LoadCompressTest(tests);

                    eeprom = new HAD_CON_GEN.EEProm();
                    EEPromLoaded = eeprom.ProcesarEEprom(new StringBuilder(datosEEProm));
                }
                catch (Exception ex)
                {
                    TraceLog.Write(ex);
                    error.setError(new InvalidDataException(Path.GetFileName(_filepath) + ": not a test file."));
                }
                return error;
            }
        }
    }
}
