using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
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

        public DatabaseTests(LoopbackFixture _fixture)
        {
            foreach (var f in Directory.GetFiles(UtilPath.DBPath)) File.Delete(f);
            File.Delete(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE));
        }

        public void Dispose()
        {
            host.Stop();
            MVC.controladorDB?.Close();
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
        }

        string DBFile(string name) => Path.Combine(UtilPath.DBPath, name + ".dbx");

        /// <summary>The number the screen gives the first item whose line holds the text.</summary>
        static string Num(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.Contains(text) && Regex.IsMatch(l, @"^\d+ "));
            return line.Substring(0, line.IndexOf(' '));
        }

        string StartToDatabases()
        {
            host.Start();
            host.WaitFor("Execute test (disabled)");
            host.Do("tap Databases");
            return host.WaitFor("(FormDBmanagement)");
        }

        void Create(string name)
        {
            host.Do("tap New database");
            string screen = host.WaitFor("Database name:");
            host.Do("type " + Num(screen, "entry:") + " " + name);
            host.Do("tap Ok");
        }

        void Open(string name)
        {
            host.Do("tap Open database");
            string screen = host.WaitFor("popup: Select database");
            host.Do("pick " + Num(screen, "row: " + name + ".dbx"));
            host.Do("tap OK");
            host.WaitFor("button: Close database\n");
        }

        [Fact]
        public void Create_EmptyNameRefused_ExistingNameAsksToOverwrite()
        {
            StartToDatabases();

            Create("");
            host.WaitFor("The name is not valid");
            host.Do("answer Close");
            Assert.Empty(Directory.GetFiles(UtilPath.DBPath));

            Create("Sub1");
            string screen = host.WaitFor("button: Close database\n");
            Assert.Contains("button: New database (disabled)", screen);
            Assert.Contains("button: Stored tests\n", screen);
            Assert.True(File.Exists(DBFile("Sub1")));
            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
            Assert.Equal((ushort)ModelsDB.MODEL700, MVC.controladorDB.ModelOfDB);

            host.Do("tap Close database");
            host.WaitFor("button: New database\n");
            Create("Sub1");
            host.WaitFor("The file exists. Overwrite it?");
            host.Do("answer No");
            Assert.False(MVC.controladorDB.IsSelected);
            Create("Sub1");
            host.WaitFor("The file exists. Overwrite it?");
            host.Do("answer Yes");
            host.WaitFor("button: Close database\n");
            Assert.Single(MVC.controladorDB.servicesModeloBD.ObtenerTabla().Result);
        }

        [Fact]
        public void Open_FromThePopupList_AndReopenedAtTheNextStart()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");
            host.Do("tap Close database");
            host.WaitFor("button: New database\n");

            Open("Sub1");

            Assert.Equal(DBFile("Sub1"), MVC.controladorDB.NombreBD);
            Assert.Contains("Sub1.dbx", File.ReadAllText(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE)));
            host.Stop();
            MVC.controladorDB.Close();

            string screen = StartToDatabases();
            Assert.Contains("button: Open database (disabled)", screen);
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
            Assert.DoesNotContain("Sub1", File.ReadAllText(Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE)));
        }

        [Fact]
        public void DeleteFiles_OnlyTheCheckedOneAfterConfirming()
        {
            StartToDatabases();
            foreach (var name in new[] { "Sub1", "Sub2" })
            {
                Create(name);
                host.WaitFor("button: Close database\n");
                host.Do("tap Close database");
                host.WaitFor("button: New database\n");
            }

            host.Do("tap Delete databases");
            string screen = host.WaitFor("popup: Delete databases");
            host.Do("pick " + Num(screen, "row: Sub1.dbx"));
            host.Do("tap OK");
            host.WaitFor("Delete the selected files?");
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
                ensayo.TestResults[4].Add(4);
                ensayo.TestResults[4].AddRange(BitConverter.GetBytes(ohm * 100f));
                ensayo.TestResults[4].AddRange(BitConverter.GetBytes(100f));
                ensayo.TestResults[4].AddRange(new byte[8]);
            }
            Assert.True(ensayo.GetDatosVariables(settings));
            return ensayo;
        }

        [Fact]
        public void Save_StoresStationBreakerPlanAndTestWithBuffersAndCalibration()
        {
            StartToDatabases();
            Create("Sub1");
            host.WaitFor("button: Close database\n");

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
            Assert.Equal(1.05f, BitConverter.ToSingle(test.CalibrationValuesBytes, Test.POS_CAL_VREF * 4));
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
            Assert.Contains("North --- Feeder 4 Ana | RESISTANCE", screen);

            host.Do("pick " + Num(screen, "row: "));
            host.Do("tap Delete");
            host.WaitFor("Delete the selected test?");
            host.Do("answer Yes");
            screen = host.WaitFor("Test deleted.");

            Assert.DoesNotContain("row: ", screen);
            Assert.Empty(MVC.controladorDB.servicesTests.ObtenerTabla().Result);
        }
    }
}
