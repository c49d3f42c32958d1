using System;
using System.Threading;
using AndroidHost;
using Instrument;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// Select a test and run the resistance test on the host, connected to the instrument stand-in:
    /// the status texts, the results, stop, the message log, a locked instrument, the contact
    /// stream, the end codes of a run and a data transfer that goes wrong.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class ResistanceTestTests : IDisposable
    {
        readonly Host host = new Host();
        /// <summary>
        /// Kept so Dispose can stop it together with the host.
        /// </summary>
        InstrumentServer instrument;

        public ResistanceTestTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            ConnectionTests.Stop(host, instrument);
            // A run left locked (code 21, 225) keeps the page's close lock, a static of the app: a new
            // process starts without it.
            ObleLix.clases.StatusLANDABEX.CloseWindowLocked = false;
        }

        /// <summary>The app connected, through its connection page, to an instrument with these options.</summary>
        void StartConnected(InstrumentOptions _options)
        {
            instrument = ConnectionTests.StartConnected(host, _options);
        }

        string OpenResistancePage(InstrumentOptions _options)
        {
            StartConnected(_options);
            host.Do("tap Execute test");
            host.WaitFor("RESISTANCE TEST");
            host.Do("tap RESISTANCE TEST");
            // Returns once R1 shows "---", the page's state before any result.
            return host.WaitFor("R1: ---");
        }

        [Fact]
        public void SelectTest_ListsTimeAndResistance()
        {
            StartConnected(new InstrumentOptions());
            host.Do("tap Execute test");

            string screen = host.WaitFor("(FormSelectTestToRun)");
            Assert.Contains("row: TIME TEST", screen);
            Assert.Contains("row: RESISTANCE TEST", screen);
        }

        [Fact]
        public void SelectTest_On600Model_ListsOnlyTheTimeTest()
        {
            // With Model 6 the selection list offers no resistance test.
            StartConnected(new InstrumentOptions { Model = 6 });
            host.Do("tap Execute test");

            string screen = host.WaitFor("(FormSelectTestToRun)");
            Assert.Contains("row: TIME TEST", screen);
            Assert.DoesNotContain("RESISTANCE", screen);
        }

        [Fact]
        public void RunResistanceTest_IndicatorShowsStatusesThenTheThreeResistances()
        {
            // StartingMs 1500 holds the run in its starting stage long enough to see play48
            // disabled.
            OpenResistancePage(new InstrumentOptions { StartingMs = 1500, ContactResistance = new[] { 120e-6f, 45e-6f, 2.5e-3f }, TestCurrent = 50f });

            host.Do("tap play48");
            Assert.Contains("button: play48 (disabled)", host.WaitFor("label: Starting test"));

            string screen = host.WaitFor("toast: Test completed!");
            Assert.Contains("R1: 120 uOhm", screen);
            Assert.Contains("R2: 45.0 uOhm", screen);
            Assert.Contains("R3: 2.50 mOhm", screen);
            // The trailing \n matches play48 only without " (disabled)", so the button is enabled
            // again.
            Assert.Contains("button: play48\n", screen);
        }

        [Fact]
        public void Stop_WhileStarting_AbortsAndGivesNoResults()
        {
            OpenResistancePage(new InstrumentOptions { StartingMs = 3000 });
            host.Do("tap play48");
            host.WaitFor("label: Starting test");

            host.Do("tap stop48");

            string screen = host.WaitFor("label: Test Aborted");
            host.WaitFor("button: play48\n");
            // Sleeps past the 3000 ms starting stage, so results arriving late would be on screen
            // by now.
            Thread.Sleep(3500);
            Assert.Contains("R1: ---", host.Screen());
        }

        [Fact]
        public void MessageLog_ListsTheStatusesOfTheRun_OnlyOnTheTestPage()
        {
            OpenResistancePage(new InstrumentOptions());
            host.Do("tap play48");
            host.WaitFor("toast: Test completed!");

            host.Do("tap alarms_dis");
            string log = host.WaitFor("MESSAGE LOG:");
            // Each status is logged as "(code) text".
            Assert.Contains("entry: (28) Starting test\n", log);
            Assert.Contains("entry: (3) Test In Progress\n", log);
            Assert.Contains("entry: (4) Test Done\n", log);

            host.Do("tap Exit");
            host.WaitFor("(FormSelectTestToRun)");
            host.Do("tap alarms_dis");
            host.WaitFor("Message log is enabled only at Test Execution Screen");
        }

        [Fact]
        public void LockedInstrument_Shows225AndNoResults()
        {
            OpenResistancePage(new InstrumentOptions { StartLocked = true });

            host.Do("tap play48");

            host.WaitFor("label: Error!. Code:225");
            // Gives any late results 1.5 s to appear before checking that R1 is still empty.
            Thread.Sleep(1500);
            Assert.Contains("R1: ---", host.Screen());
        }

        [Fact]
        public void ClosingThePage_TurnsTheContactStreamOff()
        {
            OpenResistancePage(new InstrumentOptions());
            host.WaitFor("label: C1 open C2 open C3 open");
            // Variable 41 reads 1 while the page is open; after Exit it is polled for up to 3 s
            // until it reads 0.
            Assert.Equal(1, instrument.VariableValue(41));

            host.Do("tap Exit");

            host.WaitFor("(FormSelectTestToRun)");
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (instrument.VariableValue(41) != 0 && sw.ElapsedMilliseconds < 3000) Thread.Sleep(20);
            Assert.Equal(0, instrument.VariableValue(41));
        }

        /// <summary>setMessageValue: an error or wrong-switch code (1, 2) stops the run and frees the page; a
        /// fail or abort code (21, 5) only resets the indicator, so the page stays locked; 255 frees it.</summary>
        [Theory]
        [InlineData(1, "Error During Test", false)]
        [InlineData(21, "Fail test", true)]
        [InlineData(255, "internal stop", false)]
        public void RunEndingWithoutData_EndCodeDecidesWhetherThePageStaysLocked(byte _endStatus, string _text, bool _locked)
        {
            OpenResistancePage(new InstrumentOptions { EndStatus = _endStatus });

            host.Do("tap play48");
            host.WaitFor("label: " + _text);

            // Lets the page settle for 500 ms before the button state is read.
            Thread.Sleep(500);
            string screen = host.Screen();
            Assert.Contains(_locked ? "button: play48 (disabled)" : "button: play48\n", screen);
            Assert.Contains("R1: ---", screen);
        }

        [Fact]
        public void LostDataFrame_ErrorAlertInsteadOfResults()
        {
            OpenResistancePage(new InstrumentOptions { ResultFramesLost = 1 });

            host.Do("tap play48");

            Assert.Contains("R1: ---", host.WaitFor("Error receiving data!"));
        }

        [Fact]
        public void ShortDataFrame_ErrorAlertInsteadOfResults()
        {
            OpenResistancePage(new InstrumentOptions { ResultFrameShort = true });

            host.Do("tap play48");

            Assert.Contains("R1: ---", host.WaitFor("Error processing data."));
            // Waits so that a late "Test completed!" toast would already show.
            Thread.Sleep(500);
            Assert.DoesNotContain("Test completed!", host.Screen());
        }
    }
}
