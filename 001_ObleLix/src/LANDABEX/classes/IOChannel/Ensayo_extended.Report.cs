using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObleLix.clases;
using ObleLix.Settings;
using LANDABEX.classes.Sectorviewer;
using VBDataStruct;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// The tables of the test report (HtmlLib.getTables): each is a list of Pairs whose first pair
    /// is the title. 0 the breaker, 1 the test, 2 its settings, 3 the contact resistances, 4 the
    /// main contact times, 5 the coil currents, 6 the auxiliary contact times, 7 the company.
    /// Time results come from the decoded viewer; without one they show SIN_DATOS.
    /// </summary>
    public partial class Ensayo_extended
    {
        const string SIN_DATOS = "---";

        static readonly string[] DURACIONES = { "200", "400", "800", "1600", "2000" };

        // Channels of SectorViewer.DatoDig: main contacts 1-3, then aux 1-2.
        static readonly int[] CANALES_PRINCIPALES = { 2, 3, 4 };
        static readonly string[] NOMBRES_PRINCIPALES = { "Main 1", "Main 2", "Main 3" };
        static readonly int[] CANALES_AUX = { 0, 1 };
        static readonly string[] NOMBRES_AUX = { "Aux 1", "Aux 2" };

        static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        /// <summary>
        /// The settings of the app count operation, trigger and record length from 0; a test read
        /// from a legacy file counts them from 1.
        /// </summary>
        bool IndicesDesdeCero
        {
            get { return Ensayo is TestSettings; }
        }

        public List<Pairs> getTable0()
        {
            return new List<Pairs>
            {
                new Pairs("Breaker", ""),
                new Pairs("Station", Texto(Ensayo.NombreEstacion)),
                new Pairs("Circuit", Texto(Ensayo.NombreCircuito)),
                new Pairs("Reference", Texto(Ensayo.RefInterrtptor)),
                new Pairs("Manufacturer", Texto(Ensayo.Fabricante)),
                new Pairs("Model", Texto(Ensayo.Modelo)),
                new Pairs("Operator", Texto(Ensayo.ID_Operador)),
            };
        }

        public List<Pairs> getTable1()
        {
            return new List<Pairs>
            {
                new Pairs("Test", ""),
                new Pairs("Type", TypeTest == 0 ? "TIME TEST" : "RESISTANCE TEST"),
                new Pairs("Date", Texto(Ensayo.Fecha)),
                new Pairs("Time", Texto(Ensayo.Hora)),
                new Pairs("Instrument", StatusLANDABEX.GetNameByEnsayoModel(this)),
                new Pairs("Serial number", Ensayo.NumFabricacion.ToString("0", ci)),
            };
        }

        public List<Pairs> getTable2()
        {
            byte operacion = Ensayo.Operacion;
            string nombreOperacion = IndicesDesdeCero ? Ensayo.OperacionNameByIndexZero(ref operacion) : Ensayo.OperacionName(ref operacion);
            string trigger = IndicesDesdeCero ? Ensayo.TriggerNameByIndexZero(Ensayo.Trigger) : Ensayo.TriggerName(Ensayo.Trigger);
            int duracion = IndicesDesdeCero ? Ensayo.RecLength : Ensayo.RecLength - 1;
            return new List<Pairs>
            {
                new Pairs("Settings", ""),
                new Pairs("Operation", Texto(nombreOperacion)),
                new Pairs("Trigger", Texto(trigger)),
                new Pairs("Record length", duracion >= 0 && duracion < DURACIONES.Length ? DURACIONES[duracion] + " ms" : SIN_DATOS),
                new Pairs("Debounce", Ensayo.GetDebounce() + " ms"),
                new Pairs("Close duration", Ensayo.DurClose + " ms"),
                new Pairs("Open duration", Ensayo.DurOpen + " ms"),
                new Pairs("Interval 1", Ensayo.Interval1 + " ms"),
                new Pairs("Interval 2", Ensayo.Interval2 + " ms"),
            };
        }

        /// <summary>Each main contact's static resistance: value and unit, as the test holds it.</summary>
        public List<Pairs> getTable3()
        {
            var tabla = new List<Pairs> { new Pairs("Contact resistance", "", "") };
            string[] valores = { Ensayo.Rcnt1, Ensayo.Rcnt2, Ensayo.Rcnt3 };
            for (int i = 0; i < valores.Length; i++)
            {
                if (string.IsNullOrEmpty(valores[i]))
                    tabla.Add(new Pairs("R" + (i + 1), SIN_DATOS, ""));
                else
                    tabla.Add(new Pairs("R" + (i + 1), Ensayo.ValorResistencia(valores[i]), Ensayo.getUnit(valores[i])));
            }
            return tabla;
        }

        public List<Pairs> getTable4()
        {
            return Tiempos("Main contacts", CANALES_PRINCIPALES, NOMBRES_PRINCIPALES);
        }

        public List<Pairs> getTable5()
        {
            SectorViewer sv = SectorviewerOwner;
            return new List<Pairs>
            {
                new Pairs("Coil currents", ""),
                new Pairs("Ic max", sv == null ? SIN_DATOS : sv.GetIcMax().ToString("0.00", ci) + " A"),
                new Pairs("Io max", sv == null ? SIN_DATOS : sv.GetIoMax().ToString("0.00", ci) + " A"),
            };
        }

        public List<Pairs> getTable6()
        {
            return Tiempos("Auxiliary contacts", CANALES_AUX, NOMBRES_AUX);
        }

        /// <summary>The company and contact the app's settings carry (a legacy test has none).</summary>
        public List<Pairs> getTable7()
        {
            TestSettings settings = Ensayo as TestSettings;
            return new List<Pairs>
            {
                new Pairs("Company", ""),
                new Pairs("Name", Texto(settings?.Company)),
                new Pairs("Contact", Texto(settings?.Contact)),
            };
        }

        /// <summary>
        /// One row per contact: each transition in order, the state it went to and when (ms from
        /// the operation command). Rows are padded to the longest so the columns line up.
        /// </summary>
        List<Pairs> Tiempos(string _titulo, int[] _canales, string[] _nombres)
        {
            SectorViewer sv = SectorviewerOwner;
            var filas = new List<List<string>>();
            for (int i = 0; i < _canales.Length; i++)
            {
                var celdas = new List<string>();
                if (sv != null)
                {
                    int canal = _canales[i];
                    string opr = sv.PtConct[canal].Opr ?? "";
                    for (int k = 0; k < sv.PtConct[canal].Posicion && k < opr.Length; k++)
                        celdas.Add(opr[k] + " " + sv.TmpAuxCnt[canal, k].ToString("0.0", ci) + " ms");
                }
                if (celdas.Count == 0)
                    celdas.Add(SIN_DATOS);
                filas.Add(celdas);
            }
            int columnas = filas.Max(f => f.Count);
            var tabla = new List<Pairs> { new Pairs(_titulo, new string[columnas]) };
            for (int i = 0; i < filas.Count; i++)
            {
                while (filas[i].Count < columnas)
                    filas[i].Add("");
                tabla.Add(new Pairs(_nombres[i], filas[i].ToArray()));
            }
            return tabla;
        }

        static string Texto(string _valor)
        {
            return string.IsNullOrEmpty(_valor) ? SIN_DATOS : _valor;
        }
    }
}
