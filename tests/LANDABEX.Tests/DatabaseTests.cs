using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using Instrument;
using CyreTo;
using DBManager.classes.Modelos;
using LANDABEX.classes.IOChannel;
using ObleLix;
using ObleLix.Settings;
using Seltetec.Componentes;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The databases page (main menu "Databases") on the Android host stand-in: create, open,
    /// close and delete database files, and the tests stored in the open database.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class DatabaseTests : IDisposable
    {
        readonly Host host = new Host();
        InstrumentServer instrument;

        public DatabaseTests(LoopbackFixture _fixture)
        {
            // Clean runs here too, so files left by an earlier test do not change this one's
            // start.
            Clean();
            // A new start is a new process on the device: no test page left locking the screen.
            ObleLix.clases.StatusLANDABEX.CloseWindowLocked = false;
        }

        /// <summary>No database files, and none to reopen at the next start.</summary>
        static void Clean()
        {
            foreach (var f in Directory.GetFiles(UtilPath.DBPath)) File.Delete(f);
            // The settings file records the open database (the Open test finds "Sub1.dbx" in it);
            // deleting it means no database is reopened at the next start.
            File.Delete(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE));
        }

        public void Dispose()
        {
            host.Stop();
            // The link is closed only when this test started an instrument.
            if (instrument != null)
            {
                CYMEVIA700Core.CYMEVIADevice.CloseConnectionByUser();
                instrument.Stop();
            }
            // The null check covers runs in which the app never created the database controller.
            MVC.controladorDB?.Close();
            Clean();
            // Raises the close flag for 50 ms and clears it again, as ConnectionTests.Stop does
            // between app starts.
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
        }

        string DBFile(string name) => Path.Combine(UtilPath.DBPath, name + ".dbx");

        /// <summary>The number the screen gives the first item whose line holds the text.</summary>
        static string Num(string screen, string text)
        {
            // Only numbered items count: the line must begin with digits and a space, and the text
            // may appear anywhere after that. "3 row: Sub1.dbx | [ ]" with "row: Sub1.dbx" gives
            // "3". If no line matches, First throws.
            var line = screen.Split('\n').First(l => l.Contains(text) && Regex.IsMatch(l, @"^\d+ "));
            return line.Substring(0, line.IndexOf(' '));
        }

        string StartToDatabases()
        {
            host.Start();
            // The disabled Execute test button shows that start-up has finished with no instrument
            // connected.
            host.WaitFor("Execute test (disabled)");
            host.Do("tap Databases");
            return host.WaitFor("(FormDBmanagement)");
        }

        /// <summary>The app connected to the instrument stand-in by its own start-up routine (the
        /// connection page's job), on its main menu.</summary>
        void StartConnected()
        {
            instrument = new InstrumentServer(new InstrumentOptions());
            instrument.Start();
            host.Start();
            host.WaitFor("Execute test (disabled)");
            System.Threading.Thread.Sleep(1500);
            // The start routine is called with the loopback address and must report success. The
            // enabled Execute test button then confirms the connection on screen.
            Assert.True(MVC.controladorConexion.FuncionArranqueDevice("127.0.0.1"));
            host.WaitFor("button: Execute test\n");
        }

        /// <summary>From any page: home, Databases, Stored tests, then Show on the first row that
        /// holds the text.</summary>
        void ShowStored(string row)
        {
            // Home first, so the path to the stored list works from whichever page is open.
            host.Do("tap home");
            host.Do("tap Databases");
            host.WaitFor("(FormDBmanagement)");
            host.Do("tap Stored tests");
            host.Do("pick " + Num(host.WaitFor("(FormLoadedtestList)"), row));
            host.Do("tap Show");
        }

        void Create(string name)
        {
            host.Do("tap New database");
            string screen = host.WaitFor("Database name:");
            // Types the name into the dialog's single entry, found by its item number; an empty
            // name is typed as nothing.
            host.Do("type " + Num(screen, "entry:") + " " + name);
            host.Do("tap Ok");
        }

        /// <summary>Creates the database and closes it again, back on the page with New database enabled.</summary>
        void CreateClosed(string name)
        {
            Create(name);
            // Waits for Close database to be enabled, closes, then waits for New database to be
            // enabled again.
            host.WaitFor("button: Close database\n");
            host.Do("tap Close database");
            host.WaitFor("button: New database\n");
        }

        void Open(string name)
        {
            host.Do("tap Open database");
            string screen = host.WaitFor("popup: Select database");
            // The popup lists files by name with the .dbx extension.
            host.Do("pick " + Num(screen, "row: " + name + ".dbx"));
            host.Do("tap OK");
            host.WaitFor("button: Close database\n");
        }

        [Fact]
        public void Create_EmptyNameRefused_ExistingNameAsksToOverwrite()
        {
            StartToDatabases();

            Create("");
            // The empty name is refused with a message, and no file is created.
            host.WaitFor("The name is not valid");
            host.Do("answer Close");
            Assert.Empty(Directory.GetFiles(UtilPath.DBPath));

            Create("Sub1");
            string screen = host.WaitFor("button: Close database\n");
            Assert.Contains("button: New database (disabled)", screen);
            Assert.Contains("button: Stored tests\n", screen);
            Assert.True(File.Exists(DBFile("Sub1")));
            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
            // The new file is recorded with the full path as its name and with the 700 model.
            Assert.Equal((ushort)ModelsDB.MODEL700, MVC.controladorDB.ModelOfDB);

            host.Do("tap Close database");
            host.WaitFor("button: New database\n");
            Create("Sub1");
            host.WaitFor("The file exists. Overwrite it?");
            // Answering No leaves no database selected; Yes below overwrites the file and opens it
            // again.
            host.Do("answer No");
            Assert.False(MVC.controladorDB.IsSelected);
            Create("Sub1");
            host.WaitFor("The file exists. Overwrite it?");
            host.Do("answer Yes");
            host.WaitFor("button: Close database\n");
            // The overwritten file holds a single model row.
            Assert.Single(MVC.controladorDB.servicesModeloBD.ObtenerTabla().Result);
        }

        [Fact]
        public void Open_FromThePopupList_AndReopenedAtTheNextStart()
        {
            StartToDatabases();
            CreateClosed("Sub1");

            Open("Sub1");

            // Opening writes the file name into the settings file. After the host and the
            // controller are closed, a new start reopens it, with Open database disabled.
            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
            Assert.Contains("Sub1.dbx", File.ReadAllText(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE)));
            host.Stop();
            MVC.controladorDB.Close();

            string screen = StartToDatabases();
            Assert.Contains("button: Open database (disabled)", screen);
            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
        }

        [Fact]
        public void Open_TickingTheRowsCheckBox()
        {
            StartToDatabases();
            CreateClosed("Sub1");

            host.Do("tap Open database");
            string screen = host.WaitFor("popup: Select database");
            // Tapping the row's number ticks its check box, shown as "[x]", instead of picking it;
            // OK then opens it all the same.
            host.Do("tap " + Num(screen, "row: Sub1.dbx"));
            host.WaitFor("row: Sub1.dbx | [x]");
            host.Do("tap OK");

            host.WaitFor("button: Close database\n");
            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
        }

        [Fact]
        public void Close_ForgetsTheDatabaseForTheNextStart()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");

            host.Do("tap Close database");

            string screen = host.WaitFor("button: Close database (disabled)");
            Assert.Contains("button: Stored tests (disabled)", screen);
            Assert.False(MVC.controladorDB.IsSelected);
            // Closing also removes the name from the settings file, so nothing is reopened at the
            // next start.
            Assert.DoesNotContain("Sub1", File.ReadAllText(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE)));
        }

        [Fact]
        public void DeleteFiles_OnlyTheCheckedOneAfterConfirming()
        {
            StartToDatabases();
            foreach (var name in new[] { "Sub1", "Sub2" })
                CreateClosed(name);

            host.Do("tap Delete databases");
            string screen = host.WaitFor("popup: Delete databases");
            host.Do("pick " + Num(screen, "row: Sub1.dbx"));
            host.Do("tap OK");
            host.WaitFor("Delete the selected files?");
            // After the confirmation, the host's "wait 300" gives the deletion time before the
            // files are checked; only the checked file is gone.
            host.Do("answer Yes");
            host.Do("wait 300");

            Assert.False(File.Exists(DBFile("Sub1")));
            Assert.True(File.Exists(DBFile("Sub2")));
        }

        /// <summary>A resistance test as its run leaves it: the settings it ran with, the three
        /// contact records of the result-variables buffer (as the instrument sends them) and the
        /// resistances the run decodes from them.</summary>
        static Ensayo_extended ResistanceRun()
        {
            var settings = new TestSettings { NombreEstacion = "North", NombreCircuito = "Feeder 4", RefInterrtptor = "BK-12", ID_Operador = "Ana", CalibracionVRef = 1.05f };
            var ensayo = new Ensayo_extended(settings) { TypeTest = 1, Model = 700 };
            foreach (float ohm in new[] { 85e-6f, 92e-6f, 88e-6f })
            {
                // Each record is the byte 4, the float ohm*100, the float 100 and 8 zero bytes: 17
                // bytes. Three records make the 51-byte buffer checked after saving.
                ensayo.TestResults[4].Add(4);
                ensayo.TestResults[4].AddRange(BitConverter.GetBytes(ohm * 100f));
                ensayo.TestResults[4].AddRange(BitConverter.GetBytes(100f));
                ensayo.TestResults[4].AddRange(new byte[8]);
            }
            // Decoding must succeed; it fills the resistances shown later, with the first one
            // (85e-6) read as 85.0.
            Assert.True(ensayo.GetDatosVariables(settings));
            return ensayo;
        }

        [Fact]
        public void Save_StoresStationBreakerPlanAndTestWithBuffersAndCalibration()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");

            // Blocks on the save. The station name, circuit name and breaker reference become the
            // station, breaker and plan rows, each one pointing to its parent.
            var error = MVC.controladorDB.SaveTest_V2_async(ResistanceRun(), true).Result;

            Assert.True(error.IsOk, error.getError());
            var db = MVC.controladorDB;
            var station = db.servicesStations.ObtenerTabla().Result.Single();
            var breaker = db.servicesBreakers.ObtenerTabla().Result.Single();
            var plan = db.servicesTestPlan.ObtenerTabla().Result.Single();
            var test = db.servicesTests.ObtenerTabla().Result.Single();
            Assert.Equal(("North", station.Id, "Feeder 4", breaker.Id, "BK-12"), (station.Name, breaker.IdStation, breaker.Name, plan.IdBreaker, plan.Name));
            Assert.Equal(plan.Id, test.IdTestPlan);
            Assert.Equal(51, test.BufferResultVariables.Length);
            Assert.Equal("85.0\u0018\u0019", test.Rcnt1);
            // The calibration values are stored as 4-byte floats, so the VRef value is at
            // POS_CAL_VREF times 4.
            Assert.Equal(1.05f, BitConverter.ToSingle(test.CalibrationValuesBytes, Test.POS_CAL_VREF * 4));
        }

        [Fact]
        public void SaveAfterResistanceRun_WithNoDatabaseOpen_OpensOneFirst()
        {
            // Creates the file through a separate controller and closes it, so the app starts with
            // no database open.
            var made = new LANDABEX.dataBase.ControladorDB();
            made.CreateDBFilename(DBFile("Sub1"));
            made.Close();
            StartConnected();
            host.Do("tap Execute test");
            host.WaitFor("RESISTANCE TEST");
            host.Do("tap RESISTANCE TEST");
            host.WaitFor("R1: ---");
            host.Do("tap play48");
            host.WaitFor("toast: Test completed!");

            host.Do("tap menu24.png");
            host.Do("tap save2");
            // Saving with no database open asks to open one; the file picked in the popup receives
            // the test.
            host.WaitFor("There is no Database open.");
            host.Do("answer Yes");
            string screen = host.WaitFor("popup: Select database");
            host.Do("pick " + Num(screen, "row: Sub1.dbx"));
            host.Do("tap OK");
            host.WaitFor("toast: Test saved!.");

            var test = MVC.controladorDB.servicesTests.ObtenerTabla().Result.Single();
            Assert.Equal((byte)1, test.TypeTest);
            Assert.Equal("85.0\u0018\u0019", test.Rcnt1);
            Assert.Equal(51, test.BufferResultVariables.Length);
        }

        [Fact]
        public void SaveAfterTimeRun_ThenShowIt_PlotsAsRun()
        {
            StartConnected();
            host.Do("tap Databases");
            host.WaitFor("(FormDBmanagement)");
            Create("Sub1");
            host.WaitFor("button: Close database\n");
            host.Do("tap home");
            TestSettings t = CYMEVIA700Core.CYMEVIADevice.settings.testSettings;
            t.NombreEstacion = "South";
            t.Operacion = 4;   // O-C-O
            t.RecLength = 2;   // 800 ms
            t.Trigger = 0;
            t.Debounce = 0;
            t.DurClose = 100;
            t.DurOpen = 60;
            t.Interval1 = 300;
            t.Interval2 = 300;
            MVC.controladorSettings.Enviar();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => instrument.VariableValue(14) == 3, 5000));
            host.Do("tap Execute test");
            host.WaitFor("row: TIME TEST");
            host.Do("tap TIME TEST");
            host.WaitFor("(FormTimeTestRun)");
            host.Do("tap play48");
            string screen;
            screen = host.WaitFor("label: Main 1", 15000);

            // The page's own menu is the second one (the first holds the plot tools).
            string menu = screen.Split('\n').Last(l => l.EndsWith("button: menu24.png"));
            // Taps the menu by the item number in front of its line.
            host.Do("tap " + menu.Substring(0, menu.IndexOf(' ')));
            host.Do("tap save2");
            host.WaitFor("toast: Test saved!.");
            host.Do("tap Exit");
            host.WaitFor("(FormSelectTestToRun)");
            // Finds the saved test by the station name "South" set above.
            ShowStored("row: South");

            host.WaitFor("TIME Test.  (FormTimeTestRun)", 15000);
            // Its results panel opens with the stored times, and results and zoom are enabled (the
            // page unblocks on the UI loop, after the panel is drawn).
            host.WaitFor("label: Main 1: O 30.0 ms C 355.0 ms O 630.0 ms\n");
            screen = host.WaitFor("button: zoomAll\n");
            Assert.Contains("label: Main 1: O 30.0 ms C 355.0 ms O 630.0 ms\n", screen);
            Assert.Contains("plot: Coil currents (2 series, 1598 points) [Ic: 799, min -0.35, max 5.02] [Io: 799, min -0.27, max 4.01]", screen);
            Assert.Contains("plot: Contacts (5 series, 40 points) [Main 1: 8, min 12.00, max 14.00]", screen);
            Assert.DoesNotContain("menu24.png (disabled)", screen);
            Assert.DoesNotContain("zoomAll (disabled)", screen);
        }

        [Fact]
        public void LoadStoredResistanceTest_IntoItsRunPageAndTheTestSettings()
        {
            StartConnected();
            host.Do("tap Databases");
            host.WaitFor("(FormDBmanagement)");
            Create("Sub1");
            host.WaitFor("button: Close database\n");
            Assert.True(MVC.controladorDB.SaveTest_V2_async(ResistanceRun(), true).Result.IsOk);
            host.Do("tap Stored tests");
            string screen = host.WaitFor("(FormLoadedtestList)");

            // The only stored test is the first row.
            host.Do("pick " + Num(screen, "row: "));
            host.Do("tap Load");

            host.WaitFor("RESISTANCE Test.  (FormResistanceTestRun)");
            host.WaitFor("R1: 85.0");
            // Load, unlike Show, also copies the stored test's settings into the device's test
            // settings.
            Assert.Equal("North", CYMEVIA700Core.Device.settings.testSettings.NombreEstacion);
        }

        [Fact]
        public void ShowStoredResistanceTest_ItsPageWithTheStoredResults()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");
            Assert.True(MVC.controladorDB.SaveTest_V2_async(ResistanceRun(), true).Result.IsOk);
            host.Do("tap Stored tests");
            string screen = host.WaitFor("(FormLoadedtestList)");

            host.Do("pick " + Num(screen, "row: "));
            host.Do("tap Show");

            host.WaitFor("(FormResistanceTestRun)");
            screen = host.WaitFor("R1: 85.0");
            Assert.Contains("R2: 92.0", screen);

            // Home leaves the page without its Close button; a second Show opens it all the same.
            ShowStored("row: ");
            host.WaitFor("R1: 85.0");
        }

        [Fact]
        public void ListAndDeleteStoredTest()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");
            Assert.True(MVC.controladorDB.SaveTest_V2_async(ResistanceRun(), true).Result.IsOk);

            host.Do("tap Stored tests");
            string screen = host.WaitFor("(FormLoadedtestList)");
            Assert.Contains("Tests: Sub1.dbx", screen);
            // A row shows the station, "---", circuit and operator, then the test type.
            Assert.Contains("North --- Feeder 4 Ana | RESISTANCE", screen);

            host.Do("pick " + Num(screen, "row: "));
            host.Do("tap Delete");
            host.WaitFor("Delete the selected test?");
            host.Do("answer Yes");
            screen = host.WaitFor("Test deleted.");

            Assert.DoesNotContain("row: ", screen);
            // Both the list and the tests table are empty after deleting the single test.
            Assert.Empty(MVC.controladorDB.servicesTests.ObtenerTabla().Result);
        }
    }
}
