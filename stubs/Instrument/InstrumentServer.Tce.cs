// Stand-in for the breaker analyzer instrument: the tests stored in its CYMEVIA-TCE memory and the TCE
// variables 44-50. The memory is the legacy one (pages of 128 bytes; a test takes its data pages, then three
// text pages and a parameter page), written with the app's own legacy export (HAD_CON_GEN.ExportarDatos).
// Command 0x14 (send function): 1 sends the list on the data pipe, one frame per test (its first and last
// page, then its four information pages); 2 sends the test that starts at the given page (all its pages);
// 3 erases it. Each is answered with an NFE frame (0x30: value, code, 0x14, function, page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using VBDataStruct;

namespace Instrument
{
    public partial class InstrumentOptions
    {
        /// <summary>How many tests the TCE memory holds at power-on; test n has n + 1 data pages.</summary>
        public int StoredTests = 3;
        /// <summary>How long an erase takes before its NFE answer goes out (0: at once).</summary>
        public int EraseMs = 0;
    }

    public partial class InstrumentServer
    {
        public const byte FUNCTION_LIST = 1, FUNCTION_SEND = 2, FUNCTION_ERASE = 3;
        const byte CMD_SEND_FUNCTION = 0x14, ASW_NFE = 0x30, CODE_CMD_FAILED = 22;
        const int PAGE_SIZE = 128, INFO_PAGES = 4;
        public const ushort VAR_TCE_FIRST = 44, VAR_TCE_RATIO = 48, VAR_TCE_SAVED = 50;

        class StoredTest
        {
            public HAD_CON_GEN.Ensayos_Comprimidos Test;
            public byte FirstPage, LastPage;
        }

        // Tests keep their pages when another is erased, so the page that names each one stays valid.
        readonly List<StoredTest> storedTests = new List<StoredTest>();
        readonly byte[][] tceMemory = new byte[256][];

        /// <summary>Called by the constructor: the stored tests and the TCE settings at power-on.</summary>
        void InitTce()
        {
            byte page = 0;
            for (int n = 1; n <= options.StoredTests; n++)
            {
                var t = MakeTest(n);
                int pages = t.DatosBin.Length / PAGE_SIZE + INFO_PAGES;
                storedTests.Add(new StoredTest { Test = t, FirstPage = page, LastPage = (byte)(page + pages - 1) });
                page = (byte)(page + pages);
            }
            // Encoders 1-3, transducer type, conversion ratio (a float), encoder selection.
            SetVariable(44, 1, new byte[] { 1 });
            SetVariable(45, 1, new byte[] { 2 });
            SetVariable(46, 1, new byte[] { 3 });
            SetVariable(47, 1, new byte[] { 0 });
            SetVariable(VAR_TCE_RATIO, 3, BitConverter.GetBytes(1f));
            SetVariable(49, 1, new byte[] { 1 });
            WriteTceMemory();
        }

        /// <summary>The station names of the stored tests, in memory order.</summary>
        public List<string> StoredTestStations
        {
            get
            {
                lock (state) return storedTests.ConvertAll(s => s.Test.NombreEstacion);
            }
        }

        /// <summary>The conversion ratio (variable 48) as the app last wrote it.</summary>
        public float TceConversionRatio
        {
            get { lock (state) return variables.TryGetValue(VAR_TCE_RATIO, out byte[] v) && v.Length >= 6 ? BitConverter.ToSingle(v, 2) : 0f; }
        }

        HAD_CON_GEN.Ensayos_Comprimidos MakeTest(int n)
        {
            var t = new HAD_CON_GEN.Ensayos_Comprimidos
            {
                DatosBin = new byte[(n + 1) * PAGE_SIZE],
                Operacion = (byte)n, Trigger = 1, RecLength = 2, Debounce = 3,
                DurClose = (short)(100 * n), DurOpen = (short)(50 * n), Interval1 = 300, Interval2 = 0,
                // 0x18 and 0x19 are the legacy codes of µ and Ω.
                Rcnt1 = "85.0\u0018\u0019", Rcnt2 = "92.0\u0018\u0019", Rcnt3 = "88.0\u0018\u0019",
                Fecha = "13/12/26", Hora = "10:0" + n,
                Modo_Aux1 = 1, Modo_Aux2 = 1, NumFabricacion = double.Parse(options.SerialNumber, CultureInfo.InvariantCulture),
                Modelo = "HVX-12", ID_Operador = "Operator " + n, RefInterrtptor = "REF-" + n, Fabricante = "Maker",
                NombreEstacion = "Station " + n, NombreCircuito = "Circuit " + n
            };
            for (int i = 0; i < t.DatosBin.Length; i++) t.DatosBin[i] = (byte)(i * n);
            return t;
        }

        /// <summary>Writes the stored tests into the memory with the legacy export and reads its page lines
        /// back; variable 50 holds the count.</summary>
        void WriteTceMemory()
        {
            var sector = new HAD_CON_GEN.Sector();
            sector.Inicializa();
            for (int i = 0; i < storedTests.Count; i++)
            {
                sector.Ensayo[i] = storedTests[i].Test;
                sector.Fat[i, 0] = storedTests[i].FirstPage;
                sector.Fat[i, 1] = storedTests[i].LastPage;
            }
            sector.NEnsayos = (short)storedTests.Count;
            var sb = new StringBuilder();
            string eeprom = "";
            HAD_CON_GEN.ExportarDatos(ref sector, ref sb, ref eeprom);
            foreach (string raw in sb.ToString().Split('\n'))
            {
                string line = raw.Trim().Trim('"');
                if (!line.StartsWith("Ln: ")) continue;
                int page = int.Parse(line.Substring(4, 3), CultureInfo.InvariantCulture);
                string[] hex = line.Substring(line.IndexOf(" - ") + 3).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                tceMemory[page] = Array.ConvertAll(hex, h => byte.Parse(h, NumberStyles.HexNumber));
            }
            SetVariable(VAR_TCE_SAVED, 1, new byte[] { (byte)storedTests.Count });
        }

        byte[] Pages(int first, int last)
        {
            var r = new List<byte>();
            for (int p = first; p <= last; p++) r.AddRange(tceMemory[p]);
            return r.ToArray();
        }

        /// <summary>Command 0x14 (under the state lock). The pipe frames go out on their own thread, the NFE after them.</summary>
        byte[] StoredTestFunction(Session session, byte[] d)
        {
            if (d.Length < 1) return null;
            byte page = d.Length > 1 ? d[1] : (byte)0;
            int index = storedTests.FindIndex(s => s.FirstPage == page);
            switch (d[0])
            {
                case FUNCTION_LIST:
                    {
                        var frames = new List<byte[]>();
                        for (int i = 0; i < storedTests.Count; i++)
                        {
                            var entry = new List<byte> { storedTests[i].FirstPage, storedTests[i].LastPage };
                            entry.AddRange(Pages(storedTests[i].LastPage - INFO_PAGES + 1, storedTests[i].LastPage));
                            frames.Add(PipeFrame((byte)i, entry.ToArray()));
                        }
                        Run(() =>
                        {
                            bool ok = SendOnPipe(frames);
                            SendIrq(session, Packet(ASW_NFE, (byte)(ok ? 1 : 0), ok ? (byte)0 : CODE_CMD_FAILED, CMD_SEND_FUNCTION, FUNCTION_LIST, 0));
                        });
                        return null;
                    }
                case FUNCTION_SEND:
                    {
                        if (index < 0) return Packet(ASW_NFE, 0, CODE_CMD_FAILED, CMD_SEND_FUNCTION, FUNCTION_SEND, page);
                        byte[] frame = PipeFrame((byte)index, Pages(storedTests[index].FirstPage, storedTests[index].LastPage));
                        Run(() =>
                        {
                            bool ok = SendOnPipe(new[] { frame });
                            SendIrq(session, Packet(ASW_NFE, (byte)(ok ? 1 : 0), ok ? (byte)0 : CODE_CMD_FAILED, CMD_SEND_FUNCTION, FUNCTION_SEND, page));
                        });
                        return null;
                    }
                case FUNCTION_ERASE:
                    if (index < 0) return Packet(ASW_NFE, 0, CODE_CMD_FAILED, CMD_SEND_FUNCTION, FUNCTION_ERASE, page);
                    storedTests.RemoveAt(index);
                    WriteTceMemory();
                    byte[] erased = Packet(ASW_NFE, 1, 0, CMD_SEND_FUNCTION, FUNCTION_ERASE, page);
                    if (options.EraseMs == 0) return erased;
                    Run(() => { Thread.Sleep(options.EraseMs); SendIrq(session, erased); });
                    return null;
            }
            return null;
        }
    }
}
