using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidHost;
using Instrument;
using LANDABEX.classes.IOChannel;
using ObleLix.Settings;
using Seltetec.Componentes;
using Seltetec.CoreSettings;
using VBDataStruct;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The time test on the host, connected to the instrument stand-in: a run whose results and
    /// plots match the breaker the instrument stands for, the filter selector, stop during a run;
    /// and the decoding rules the results rest on (debounce, operation sequence, record length).
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class TimeTestTests : IDisposable
    {
        readonly Host host = new Host();
        InstrumentServer instrument;

        public TimeTestTests(LoopbackFixture _fixture)
        {
            DropStaleMessageHandlers();
        }

        /// <summary>
        /// Apps that earlier tests started in this process (a process of their own on a tablet) left
        /// their message handlers subscribed to the core's messages; each would hand the status codes
        /// to the test page again.
        /// </summary>
        static void DropStaleMessageHandlers()
        {
            FieldInfo field = typeof(CyreTo.WinMSG).GetField("FireEventWM_Message", BindingFlags.Static | BindingFlags.NonPublic);
            var handlers = (Delegate)field.GetValue(null);
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
                if (d.Target is ObleLix.Controladores.MessageHandler)
                    handlers = Delegate.Remove(handlers, d);
            field.SetValue(null, handlers);
        }

        public void Dispose()
        {
            DropStaleMessageHandlers();
            ConnectionTests.Stop(host, instrument);
            ObleLix.clases.StatusLANDABEX.IsFactoryFilterMeasureEnabled = false;
            CYMEVIA700Core.CYMEVIADevice.settings.encoderSettings.EncoderSelection = EncoderSettings.SELECT_ENCODERS.NONE;
        }

        /// <summary>
        /// The app connected to the instrument through the connection page, the test settings sent to it (operation and
        /// record length 0-based, as the settings page keeps them), and the time test page open.
        /// </summary>
        string OpenTimeTest(byte _operacion, byte _recLength, InstrumentOptions _options = null)
        {
            instrument = ConnectionTests.StartConnected(host, _options);

            TestSettings t = CYMEVIA700Core.CYMEVIADevice.settings.testSettings;
            t.Operacion = _operacion;
            t.RecLength = _recLength;
            t.Trigger = 0;
            t.Debounce = 0;
            t.DurClose = 100;
            t.DurOpen = 60;
            t.Interval1 = 300;
            t.Interval2 = 300;
            ObleLix.MVC.controladorSettings.Enviar();
            Assert.True(SpinWait.SpinUntil(() => instrument.VariableValue(14) == _recLength + 1, 5000));

            Do("tap Execute test");
            host.WaitFor("row: TIME TEST");
            Do("tap TIME TEST");
            return host.WaitFor("(FormTimeTestRun)");
        }

        void Do(string _command)
        {
            string r = host.Do(_command);
            Assert.True(r.StartsWith("tapped") || r.StartsWith("picked"), _command + " -> " + r + "\n" + host.Screen());
        }

        static double Number(string _screen, string _pattern)
        {
            return double.Parse(Regex.Match(_screen, _pattern).Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Run_ResultsShowTheBreakerTimingsAndCoilPeaks_PlotsHoldTheirSeries()
        {
            OpenTimeTest(4, 2);   // O-C-O, 800 ms
            CYMEVIA700Core.CYMEVIADevice.settings.encoderSettings.EncoderSelection = EncoderSettings.SELECT_ENCODERS.TRAVELLING;

            Do("tap play48");
            string screen = host.WaitFor("label: Main 1", 15000);

            // The instrument opens at 30.0/30.6/31.2 ms and closes at 55.0/55.8/56.5 ms after each
            // command; the close follows the open by interval 1 (300 ms), the last open by interval 2.
            Assert.Contains("label: Main 1: O 30.0 ms C 355.0 ms O 630.0 ms\n", screen);
            Assert.Contains("label: Main 2: O 30.6 ms C 355.8 ms O 630.6 ms\n", screen);
            Assert.Contains("label: Main 3: O 31.2 ms C 356.5 ms O 631.2 ms\n", screen);
            Assert.Contains("label: Aux 1: O 33.0 ms C 358.0 ms O 633.0 ms\n", screen);
            Assert.Contains("label: Aux 2: C 33.0 ms O 358.0 ms C 633.0 ms\n", screen);
            Assert.InRange(Number(screen, @"Ic max: ([\d.]+) A"), 4.86, 5.14);
            Assert.InRange(Number(screen, @"Io max: ([\d.]+) A"), 3.86, 4.14);
            Assert.True(screen.Contains("plot: Coil currents (2 series, 1598 points) [Ic: 799"), screen);
            Assert.True(screen.Contains("plot: Contacts (5 series, 40 points) [Main 1: 8"), screen);

            // The encoder plot takes the current plot's place: travel from 0.5 V to 4.5 V of the
            // 5.3 V supply over the 1000 mm stroke.
            Do("tap switchPlot.png");
            screen = host.Screen();
            Assert.DoesNotContain("plot: Coil currents", screen);
            Assert.InRange(Number(screen, @"\[Trav\. \(mm\): 800, min [\d.]+, max ([\d.]+)\]"), 845, 853);
        }

        [Fact]
        public void FilterSegment_SwitchesTheCurrentTraceToTheRawSamples()
        {
            ObleLix.clases.StatusLANDABEX.IsFactoryFilterMeasureEnabled = true;
            OpenTimeTest(0, 0);   // O, 200 ms
            Do("tap play48");
            string filtered = host.WaitFor("label: Main 1", 15000);
            Do("tap Close");
            // The filter rings below zero where the trip pulse ends; the raw samples do not.
            Assert.True(Number(filtered, @"\[Io: 199, min (-?[\d.]+)") < -0.15, filtered);

            Do("tap " + Regex.Matches(host.Screen(), @"(\d+) button: menu24\.png").Last().Groups[1].Value);
            Do("tap N_FILT");
            string raw = host.Screen();
            Assert.True(Number(raw, @"\[Io: 199, min (-?[\d.]+)") >= 0, raw);
        }

        [Fact]
        public void Stop_DuringARun_UnblocksTheScreenAndNoResultsCome()
        {
            // While the instrument starts the test (status 28, 3 s here) the stop button is free; once the
            // test is in progress the app shows its busy message until the data comes.
            OpenTimeTest(0, 0, new InstrumentOptions { StartingMs = 3000 });
            Do("tap play48");
            host.WaitFor("button: stop48\n");
            Do("tap stop48");

            host.WaitFor("button: play48\n");
            Thread.Sleep(5000);
            string screen = host.Screen();
            Assert.DoesNotContain("label: Main 1", screen);
            Assert.Contains("plot: Coil currents (2 series, 0 points)", screen);
        }

        /// <summary>A contacts buffer (10 samples per ms, one sample before the command) built from each main
        /// contact's state per sample: 0 open, 1 resistor, 2 closed; aux contacts open.</summary>
        static Ensayo_extended Ensayo(int _muestras, Func<int, int> _estado)
        {
            var e = new Ensayo_extended(new TestSettings()) { TypeTest = 0 };
            var buffer = e.TestResults[ObleLix.ReceivedBuffer.BUFFER_CONTACT_STATUS];
            for (int k = 0; k < _muestras; k++)
            {
                int s = _estado(k), bits = s == 0 ? 3 : s == 1 ? 2 : 0;
                buffer.Add((byte)(bits | bits << 2 | bits << 4));
            }
            return e;
        }

        static SectorViewer Decode(Ensayo_extended _e, byte _recLength, byte _debounce)
        {
            var settings = new TestSettings { RecLength = _recLength, Debounce = _debounce };
            return _e.GetdataFromTestReceived(settings, false).Result;
        }

        [Fact]
        public void Debounce_AGlitchShorterThanTheWindowIsNoTransition()
        {
            // Closes at 30.0 ms, bounces open 0.3 ms at 30.5 ms.
            Func<int, int> estado = k => k < 301 || (k >= 306 && k < 309) ? 0 : 2;

            SectorViewer sinDebounce = Decode(Ensayo(2001, estado), 0, 0);
            Assert.Equal("COC", sinDebounce.PtConct[2].Opr);

            SectorViewer conDebounce = Decode(Ensayo(2001, estado), 0, 1);   // 0.5 ms
            Assert.Equal("C", conDebounce.PtConct[2].Opr);
            Assert.Equal(30.0f, conDebounce.TmpAuxCnt[2, 0], 3);
        }

        [Fact]
        public void OperationSequence_PreInsertionResistorThenClosedThenOpen()
        {
            // C-O: on the resistor at 47.0 ms, closed at 55.0 ms, open at 385.0 ms.
            SectorViewer sv = Decode(Ensayo(4001, k => k < 471 ? 0 : k < 551 ? 1 : k < 3851 ? 2 : 0), 1, 0);

            Assert.Equal("RCO", sv.PtConct[2].Opr);
            Assert.Equal(new[] { 47.0f, 55.0f, 385.0f }, new[] { sv.TmpAuxCnt[2, 0], sv.TmpAuxCnt[2, 1], sv.TmpAuxCnt[2, 2] });
        }

        [Fact]
        public void RecordLength_TransitionsPastTheRecordAreNotCounted()
        {
            Func<int, int> estado = k => k < 1001 || k >= 3001 ? 2 : 0;   // open 100 ms, closed 300 ms

            Assert.Equal("O", Decode(Ensayo(4001, estado), 0, 0).PtConct[2].Opr);    // 200 ms
            Assert.Equal("OC", Decode(Ensayo(4001, estado), 1, 0).PtConct[2].Opr);   // 400 ms
        }
    }
}
