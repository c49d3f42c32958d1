using System;
using System.IO;
using System.Threading;
using AndroidHost;
using CyreTo;
using Instrument;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The maintenance screen and the tests stored on the instrument (CYMEVIA-TCE), run on the
    /// Android host stand-in against the instrument stand-in, as a user does them.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class MaintenanceTceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test drives its own
        /// Host.
        /// </summary>
        readonly Host host = new Host();
        /// <summary>
        /// Stays null in the test that only opens the maintenance screen, and Dispose passes it to
        /// Stop as it is.
        /// </summary>
        InstrumentServer instrument;

        /// <summary>
        /// Taking the collection's LoopbackFixture makes xUnit hand this class the fixture shared
        /// by the collection.
        /// </summary>
        public MaintenanceTceTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            // xUnit calls Dispose after every test, including one whose asserts failed, so the
            // host and any instrument the test started are shut down.
            ConnectionTests.Stop(host, instrument);
        }

        string OpenMaintenance()
        {
            host.Start();
            // Waiting for the disabled Execute test button makes sure the main menu is drawn
            // before the Maintenance tap is sent.
            host.WaitFor("Execute test (disabled)");
            host.Do("tap Maintenance");
            return host.WaitFor("(FormMainFM)");
        }

        /// <summary>
        /// Connects through the connection page, then opens the TCE list from the maintenance
        /// screen.
        /// </summary>
        string OpenTceList(InstrumentOptions _options = null)
        {
            // Kept in the field so that Dispose can stop it and the tests can read the
            // instrument's own state.
            instrument = ConnectionTests.StartConnected(host, _options);
            host.Do("tap Maintenance");
            host.WaitFor("(FormMainFM)");
            host.Do("tap Import Test from CYMEVIA-TCE");
            // The wait ends only once the third row is on screen, so the returned text holds the
            // whole list the tests check. The 15 s allows for the transfer.
            return host.WaitFor("Station 3 / Circuit 3", 15000);
        }

        [Fact]
        public void Maintenance_OpensWithItsButtons_ImportDatabaseMovesTheOldModelFoldersOnes()
        {
            // The app keeps its files in the PriviVo folder named for the device; the 600 and 700
            // folders beside it hold the databases of older versions.
            string privivo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriviVo");
            string old600 = Path.Combine(privivo, "CYMEVIA-600-T", "Database");
            string old700 = Path.Combine(privivo, "CYMEVIA-700-TR", "Database");
            string current = Path.Combine(privivo, "CYMEVIA-X00-TX", "Database");
            Directory.CreateDirectory(old600);
            Directory.CreateDirectory(old700);
            // Putting one database in each old folder checks that both folders are moved, not just
            // one.
            File.WriteAllText(Path.Combine(old600, "plant.dbx"), "db");
            File.WriteAllText(Path.Combine(old700, "yard.dbx"), "db");
            // The moved files are deleted afterwards so that later runs find the current folder
            // without them.
            try
            {
                string screen = OpenMaintenance();
                // The trailing newline matches only the plain Import button. Without it, "Import
                // Test from CYMEVIA-TCE" would also satisfy the check.
                Assert.Contains("button: Import\n", screen);
                Assert.Contains("button: Share", screen);
                Assert.Contains("button: Import Test from CYMEVIA-TCE", screen);

                host.Do("tap Import database to local site");

                // The file checks wait for the confirmation, because the files are only sure to be
                // in place once the app reports the move.
                host.WaitFor("Databases moved to the local site.");
                Assert.True(File.Exists(Path.Combine(current, "plant.dbx")));
                Assert.True(File.Exists(Path.Combine(current, "yard.dbx")));
                Assert.False(File.Exists(Path.Combine(old600, "plant.dbx")));
                Assert.False(File.Exists(Path.Combine(old700, "yard.dbx")));

                host.Do("tap home");
                host.Do("tap Databases");
                host.WaitFor("(FormDBmanagement)");
                host.Do("tap Open database");
                screen = host.WaitFor("popup: Select database");
                // Both moved files must also show in the app's own database picker, not just on
                // disk.
                Assert.Contains("row: plant.dbx", screen);
                Assert.Contains("row: yard.dbx", screen);
            }
            finally
            {
                File.Delete(Path.Combine(current, "plant.dbx"));
                File.Delete(Path.Combine(current, "yard.dbx"));
            }
        }

        [Fact]
        public void TceList_ShowsTheInstrumentsStoredTests()
        {
            string screen = OpenTceList();

            Assert.Contains("CYMEVIA-TCE stored tests.", screen);
            // A row shows station / circuit, then after the bar the date, time, model and number
            // of data pages.
            Assert.Contains("row: Station 1 / Circuit 1 | 13/12/26 10:01 HVX-12 (2 data pages)", screen);
            Assert.Contains("row: Station 2 / Circuit 2", screen);
            // Load stays disabled until a row is picked.
            Assert.Contains("button: Load (disabled)", screen);
        }

        [Fact]
        public void TceLoad_ReceivesTheSelectedTest()
        {
            OpenTceList();

            host.Do("pick Station 2");
            host.Do("tap Load");

            string screen = host.WaitFor("Test received sucessfully!", 10000);
            // After the success message, the picked row reports the received size in place of its
            // page count.
            Assert.Contains("row: Station 2 / Circuit 2 | 13/12/26 10:02 HVX-12 (loaded, 384 bytes)", host.WaitFor("loaded"));
        }

        [Fact]
        public void TceDelete_TheTestIsGoneFromTheInstrument()
        {
            // The erase takes a while; the user picks another test before it is confirmed.
            OpenTceList(new InstrumentOptions { EraseMs = 1500 });

            host.Do("pick Station 1");
            host.Do("tap Delete");
            host.WaitFor("Delete the selected test?");
            host.Do("answer Yes");
            host.Do("pick Station 2");

            string screen = host.WaitFor("Test deleted.", 10000);
            Assert.DoesNotContain("Station 1", screen);
            Assert.Contains("row: Station 2", screen);
            // Read from the instrument itself: the remaining stations are in order, with Station 1
            // gone.
            Assert.Equal(new[] { "Station 2", "Station 3" }, instrument.StoredTestStations);
        }

        [Fact]
        public void TceDelete_LockedInstrumentRefusesIt_TheTestStays()
        {
            OpenTceList(new InstrumentOptions { StartLocked = true });

            host.Do("pick Station 1");
            host.Do("tap Delete");
            host.WaitFor("Delete the selected test?");
            host.Do("answer Yes");

            // The locked instrument refuses with code 225, and the row stays on screen.
            Assert.Contains("row: Station 1", host.WaitFor("The test could not be deleted. Error code: 225", 10000));
            Assert.Equal(3, instrument.StoredTestStations.Count);
        }

        [Fact]
        public void TceSettings_ShownAndChanged()
        {
            OpenTceList();

            host.Do("tap CYMEVIA-TCE ON/OFF");
            string screen = host.WaitFor("CYMEVIA-TCE Parameters.");
            Assert.Contains("label: Encoder 2", screen);
            Assert.Contains("entry: 2", screen);

            // Item finds the second entry showing 1, and the type command puts 2.5 into it.
            host.Do("type " + Item(screen, "entry: 1\n", 2) + " 2.5");
            host.Do("tap OK");
            host.WaitFor("(FormTCEListOfTest)");

            // Polls for up to 3 s, because the instrument only receives the new ratio some time
            // after OK is tapped.
            Assert.True(SpinWait.SpinUntil(() => instrument.TceConversionRatio == 2.5f, 3000));
        }

        /// <summary>The number of the nth item of the screen whose line is text.</summary>
        static int Item(string _screen, string _text, int _nth)
        {
            int at = -1;
            // Each search starts one past the previous match, so after _nth rounds `at` points at
            // the nth occurrence.
            for (int i = 0; i < _nth; i++) at = _screen.IndexOf(_text, at + 1, StringComparison.Ordinal);
            // Screen lines begin with the item's number and a space. Example: for the line "9
            // entry: 1", `start` is just past the preceding newline, and the text up to the first
            // space parses as 9.
            int start = _screen.LastIndexOf('\n', at) + 1;
            return int.Parse(_screen.Substring(start, _screen.IndexOf(' ', start) - start));
        }
    }
}
