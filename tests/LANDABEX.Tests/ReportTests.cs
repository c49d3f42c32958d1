using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidHost;
using Instrument;
using ObleLix.Settings;
using Seltetec.Componentes;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The test report on the host, after a run on the instrument stand-in: "pdf" shows the HTML
    /// report with the test's values; its Print button writes that document to the print folder.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class ReportTests : IDisposable
    {
        readonly Host host = new Host();
        InstrumentServer instrument;
        readonly string printFolder = Path.Combine(Path.GetTempPath(), "landabex-print-" + Guid.NewGuid().ToString("N"));

        public ReportTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            ConnectionTests.Stop(host, instrument);
            if (Directory.Exists(printFolder))
                Directory.Delete(printFolder, true);
        }

        void RunResistanceTest()
        {
            // Three contact resistances in ohms (120 µΩ, 45 µΩ, 2.5 mΩ) at a test current of 50.
            instrument = ConnectionTests.StartConnected(host, new InstrumentOptions { ContactResistance = new[] { 120e-6f, 45e-6f, 2.5e-3f }, TestCurrent = 50f });
            host.Do("tap Execute test");
            host.WaitFor("RESISTANCE TEST");
            host.Do("tap RESISTANCE TEST");
            host.WaitFor("R1: ---");
            host.Do("tap play48");
            host.WaitFor("toast: Test completed!");
        }

        /// <summary>An O-C-O time test of 800 ms, with the settings sent as the settings page sends them.</summary>
        void RunTimeTest()
        {
            instrument = ConnectionTests.StartConnected(host, new InstrumentOptions());
            // The device's static settings object is changed in place, then sent with Enviar.
            TestSettings t = CYMEVIA700Core.CYMEVIADevice.settings.testSettings;
            t.Operacion = 4;
            t.RecLength = 2;
            t.Trigger = 0;
            t.Debounce = 0;
            t.DurClose = 100;
            t.DurOpen = 60;
            t.Interval1 = 300;
            t.Interval2 = 300;
            ObleLix.MVC.controladorSettings.Enviar();
            Assert.True(SpinWait.SpinUntil(() => instrument.VariableValue(14) == 3, 5000));
            host.Do("tap Execute test");
            host.WaitFor("row: TIME TEST");
            host.Do("tap TIME TEST");
            host.WaitFor("(FormTimeTestRun)");
            host.Do("tap play48");
            // The run gets up to 15 s to finish and show Main 1.
            host.WaitFor("label: Main 1", 15000);
        }

        /// <summary>Opens the report from the test page's menu; the web view's text.</summary>
        string ShowReport()
        {
            // Takes the screen number of the last menu24.png button ([^1] is the final match);
            // indexing throws if none is shown.
            host.Do("tap " + Regex.Matches(host.Screen(), @"(\d+) button: menu24\.png")[^1].Groups[1].Value);
            host.Do("tap pdf");
            string screen = host.WaitFor("(FormTestCarousel)");
            // The dot stops at the line end, so only the web line's text is returned.
            return Regex.Match(screen, @"web: (.*)").Groups[1].Value;
        }

        /// <summary>Prints the report shown; the text of the printed document.</summary>
        string Print()
        {
            // Set before tapping, so the document lands in this test's folder, which is then
            // checked against the toast's path.
            StandIns.HostSettings.PrintFolder = printFolder;
            host.Do("tap Print...");
            string path = Regex.Match(host.WaitFor("toast: Printed Document to "), @"toast: Printed Document to (\S+)").Groups[1].Value;
            Assert.Equal(printFolder, Path.GetDirectoryName(path));
            // Each tag becomes a space, so the \s+ patterns in the assert helpers match across
            // table cells.
            return Regex.Replace(File.ReadAllText(path), @"<[^>]+>", " ");
        }

        static void AssertResistances(string _text)
        {
            Assert.Matches(@"R1\s+120\s+uOhm", _text);
            Assert.Matches(@"R2\s+45\.0\s+uOhm", _text);
            Assert.Matches(@"R3\s+2\.50\s+mOhm", _text);
        }

        static void AssertTimes(string _text)
        {
            Assert.Matches(@"Operation\s+O - C - O", _text);
            Assert.Matches(@"Main 1\s+O 30\.0 ms\s+C 355\.0 ms\s+O 630\.0 ms", _text);
            Assert.Matches(@"Main 3\s+O 31\.2 ms\s+C 356\.5 ms\s+O 631\.2 ms", _text);
            Assert.Matches(@"Aux 2\s+C 33\.0 ms\s+O 358\.0 ms\s+C 633\.0 ms", _text);
            // Accepts an Io max from 3.86 to 4.14 A.
            Assert.Matches(@"Io max\s+(3\.(8[6-9]|9\d)|4\.(0\d|1[0-4])) A", _text);
        }

        [Fact]
        public void PdfThenPrint_AfterResistanceTest_TheReportWithTheResistances()
        {
            RunResistanceTest();

            string report = ShowReport();

            Assert.Contains("RESISTANCE TEST", report);
            Assert.Contains("CYMEVIA-700-TR", report);
            AssertResistances(report);
            AssertResistances(Print());
        }

        [Fact]
        public void PdfThenPrint_AfterTimeTest_TheReportWithTheTimesAndCurrents()
        {
            RunTimeTest();

            string report = ShowReport();

            Assert.Contains("TIME TEST", report);
            AssertTimes(report);
            AssertTimes(Print());
        }
    }
}
