/*
 * Drives the app through the host to open a legacy test file, written by HAD_CON_GEN.ExportarDatos
 * into a temporary storage folder that the LANDABEX_HOST_STORAGE variable points the host at. Each
 * test writes its file before calling host.Start. It then walks the picker, the test list and the
 * show or import screens by tapping labels and waiting for screen text. The import test empties
 * the database folder and creates and leaves open the database "Legacy" before importing. Dispose
 * undoes the process-wide state: host, static database connection, environment variable and
 * closing flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using AndroidHost;
using Seltetec.Componentes;
using VBDataStruct;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// Open a legacy test file from the main menu: the file picker of 004 lists the tablet's
    /// storage, the chosen file's tests are listed, shown and imported. The file is written with
    /// the code's own legacy export (HAD_CON_GEN.ExportarDatos).
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class LegacyFileTests : IDisposable
    {
        readonly Host host = new Host();
        /// <summary>
        /// A fresh folder for each test instance, so a file written by one test never shows in
        /// another test's picker.
        /// </summary>
        readonly string storage = Path.Combine(Path.GetTempPath(), "landabex-legacy-" + Guid.NewGuid().ToString("N"));

        public LegacyFileTests(LoopbackFixture _fixture)
        {
            // The folder is created and named here, before any test calls host.Start.
            Directory.CreateDirectory(storage);
            Environment.SetEnvironmentVariable("LANDABEX_HOST_STORAGE", storage);
            // A new process: no test run left holding the pages' close lock.
            ObleLix.clases.StatusLANDABEX.CloseWindowLocked = false;
        }

        public void Dispose()
        {
            // The host is stopped first, then the static database connection is closed; the
            // null-conditional covers tests that never opened one.
            host.Stop();
            ObleLix.MVC.controladorDB?.Close();
            Environment.SetEnvironmentVariable("LANDABEX_HOST_STORAGE", null);
            // The closing flag is raised for 50 ms and then cleared, so the next test in the
            // collection starts with it false.
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
            // An IOException while deleting the folder is swallowed, so cleanup cannot fail a test
            // that already passed.
            try { Directory.Delete(storage, true); } catch (IOException) { }
        }

        /// <summary>
        /// Two 200 ms time tests. Their record (SectorViewer's compressed form): contacts all open
        /// (0x3F) for 500 samples, then main contact 1 and aux 1 closed (0x7C); close current 0x80
        /// and trip current 0x40 on every analog sample.
        /// </summary>
        static void WriteTestFile(string _path)
        {
            var sector = new HAD_CON_GEN.Sector();
            sector.Inicializa();
            sector.NEnsayos = 2;
            // The 256 bytes hold the 13-byte header, then 29 copies of the 4-byte analog sample at
            // offsets 13, 17, … 125, ending at byte 129; the rest stays zero.
            var datos = new byte[256];
            var cabecera = new byte[] { 0, 156, 158, 220, 0, 0, 1, 0x3F, 0xF4, 0x01, 0x7C, 0xDC, 0x05 };
            cabecera.CopyTo(datos, 0);
            for (int i = 0; i < 29; i++)
                new byte[] { 0x80, 0x07, 0x40, 0x0F }.CopyTo(datos, cabecera.Length + i * 4);
            string[] estaciones = { "North", "South" };
            for (int n = 0; n < 2; n++)
            {
                // For n = 0 Fat gets 1 and 6, and for n = 1 it gets 7 and 12.
                sector.Fat[n, 0] = (byte)(1 + n * 6);
                sector.Fat[n, 1] = (byte)(6 + n * 6);
                var e = sector.Ensayo[n];
                // Both tests share this one array instance.
                e.DatosBin = datos;
                e.NombreEstacion = estaciones[n]; e.NombreCircuito = "L" + (n + 1); e.Fabricante = "ACME";
                e.Operacion = 2; e.RecLength = 1; e.Debounce = 3;
                e.Fecha = "13/12/26"; e.Hora = "18:4" + n;
            }
            var sb = new StringBuilder();
            string eeprom = "";
            // ExportarDatos fills sb with the file's text and must return 1; eeprom is passed by
            // ref and not read afterwards.
            Assert.Equal(1, HAD_CON_GEN.ExportarDatos(ref sector, ref sb, ref eeprom));
            File.WriteAllText(_path, sb.ToString());
        }

        /// <summary>Main menu, "Open test file", the file marked in the picker and Select.</summary>
        string OpenInPicker(string _file)
        {
            host.Start();
            // Waits for the main menu, with its Execute test button disabled, before tapping. The
            // picker screen is returned so callers can check what it lists.
            host.WaitFor("Execute test (disabled)");
            host.Do("tap Open test file");
            string picker = host.WaitFor(_file);
            Assert.Contains("Select a test file (*.cfg):", picker);
            host.Do("tap " + _file);
            host.Do("tap Open (1)");
            return picker;
        }

        [Fact]
        public void OpenTestFile_ListsItsTests()
        {
            WriteTestFile(Path.Combine(storage, "tests.ebd"));

            OpenInPicker("tests.ebd");

            string screen = host.WaitFor("Tests: tests.ebd");
            Assert.Contains("North", screen);
            Assert.Contains("South", screen);
            Assert.Contains("button: Import all", screen);
            // The file's list offers Import all enabled and no Delete button.
            Assert.DoesNotContain("Import all (disabled)", screen);
            Assert.DoesNotContain("button: Delete", screen);
        }

        /// <summary>The number the screen gives the first item whose line holds the text.</summary>
        static string Num(string _screen, string _text)
        {
            // A screen line "7 entry: …" gives "7". First throws if no digit-led line holds the
            // text, and Substring throws if that line has no space.
            var line = _screen.Split('\n').First(l => l.Contains(_text) && char.IsDigit(l[0]));
            return line.Substring(0, line.IndexOf(' '));
        }

        /// <summary>Creates and leaves open the database "Legacy" (main menu, Databases).</summary>
        void OpenNewDatabase()
        {
            host.Do("tap Databases");
            host.WaitFor("(FormDBmanagement)");
            host.Do("tap New database");
            string screen = host.WaitFor("Database name:");
            // Types "Legacy" into the entry field, addressed by its screen number.
            host.Do("type " + Num(screen, "entry:") + " Legacy");
            host.Do("tap Ok");
            host.WaitFor("button: Close database\n");
            host.Do("tap home");
            host.WaitFor("(MainForm)");
        }

        [Fact]
        public void ImportSelectedAndAll_TheTestsAreListedInTheDatabase()
        {
            // Emptying the database folder first means the only database and tests present are the
            // ones made in this test.
            foreach (var f in Directory.GetFiles(CyreTo.UtilPath.DBPath)) File.Delete(f);
            WriteTestFile(Path.Combine(storage, "tests.ebd"));
            host.Start();
            host.WaitFor("Execute test (disabled)");
            OpenNewDatabase();
            host.Do("tap Open test file");
            host.WaitFor("tests.ebd");
            host.Do("tap tests.ebd");
            host.Do("tap Open (1)");
            string screen = host.WaitFor("Tests: tests.ebd");

            // Import selected with only South picked puts exactly South in the table. Import all
            // then adds both tests, so South is listed twice and North once.
            host.Do("pick " + Num(screen, "South"));
            host.Do("tap Import selected");
            host.WaitFor("Tests imported to database successfully!");
            host.Do("answer Close");
            Assert.Equal(new[] { "South" }, ObleLix.MVC.controladorDB.servicesTests.ObtenerTabla().Result.Select(t => t.NombreEstacion));
            host.Do("tap Import all");
            host.WaitFor("Tests imported to database successfully!");
            host.Do("answer Close");

            host.Do("tap home");
            host.WaitFor("(MainForm)");
            host.Do("tap Databases");
            host.WaitFor("(FormDBmanagement)");
            host.Do("tap Stored tests");
            screen = host.WaitFor("(FormLoadedtestList)");
            Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("South --- L2")));
            Assert.Contains("North --- L1", screen);
            Assert.Contains("TIME -- C", screen);
            var test = ObleLix.MVC.controladorDB.servicesTests.ObtenerTabla().Result.First(t => t.NombreEstacion == "North");
            // The test was written with Operacion 2, RecLength 1 and Debounce 3, and each comes
            // back one lower: 1, 0 and 2.
            Assert.Equal((1, 0, 2), ((int)test.Operacion, (int)test.RecLength, (int)test.Debounce));
        }

        [Fact]
        public void OpenDatabaseBelowSdk33_ThroughThePicker()
        {
            foreach (var f in Directory.GetFiles(CyreTo.UtilPath.DBPath)) File.Delete(f);
            // With LANDABEX_HOST_SDK at 32 the database is opened through FilePickerDialog. The
            // finally clears the variable so later tests run without it.
            Environment.SetEnvironmentVariable("LANDABEX_HOST_SDK", "32");
            try
            {
                host.Start();
                host.WaitFor("Execute test (disabled)");
                OpenNewDatabase();
                host.Do("tap Databases");
                host.WaitFor("(FormDBmanagement)");
                // Closing the database brings back the Open database button that the picker path
                // starts from.
                host.Do("tap Close database");
                host.WaitFor("button: Open database\n");

                host.Do("tap Open database");
                host.WaitFor("dialog: FilePickerDialog");
                host.Do("tap Legacy.dbx");
                host.Do("tap Ok (1)");

                host.WaitFor("button: Close database\n");
                // NombreBD holds the full path of the file in the database folder.
                Assert.Equal(Path.Combine(CyreTo.UtilPath.DBPath, "Legacy.dbx"), ObleLix.MVC.controladorDB.NombreBD);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANDABEX_HOST_SDK", null);
            }
        }

        [Fact]
        public void ShowOneTest_TimesAndPlotsReadOnly()
        {
            WriteTestFile(Path.Combine(storage, "tests.ebd"));
            OpenInPicker("tests.ebd");
            string screen = host.WaitFor("Tests: tests.ebd");

            host.Do("pick " + Num(screen, "North"));
            host.Do("tap Show");

            host.WaitFor("(FormShowTestLoaded)");
            screen = host.WaitFor("Results:");
            Assert.Contains("Main 1: C 49.9 ms", screen);
            Assert.Contains("Aux 1: C 49.9 ms", screen);
            Assert.Contains("Ic max: 30.69 A", screen);
            Assert.Contains("plot: Coil currents (2 series, 398 points)", screen);
            // The shown test is read-only: two coil-current series of 398 points and no play48
            // button to run it.
            Assert.DoesNotContain("play48", screen);
        }

        [Fact]
        public void OpenFileThatIsNotATestFile_AlertsTheReason()
        {
            // A plain text file: the picker still lists it, and opening it raises an alert naming
            // the file.
            File.WriteAllText(Path.Combine(storage, "notes.txt"), "shopping list\n");

            OpenInPicker("notes.txt");

            host.WaitFor("notes.txt: not a test file.");
        }
    }
}
