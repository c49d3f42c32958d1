/*
 * Drives the running app through `Host` text commands such as "tap", "type" and "wait", and reads
 * the screen back as text lines. Each result is checked in three places: on screen, in the shared
 * device settings, and in the instrument. Each test first connects through
 * `ConnectionTests.StartConnected`, and `Dispose` hands the host and the instrument to
 * `ConnectionTests.Stop`. `Item` and `Entry` turn screen lines of the form "<number> <kind>:
 * <text>" into the numbers that the tap and type commands take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AndroidHost;
using CyreTo;
using Instrument;
using ObleLix.Settings;
using Seltetec.Componentes;
using Seltetec.Libreria;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// Main settings and test settings, used on the host as a user does: change, accept, and see
    /// the result on screen, in the settings after a restart, and in the instrument (read back).
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class SettingsTests : IDisposable
    {
        readonly Host host = new Host();
        /// <summary>
        /// Set only by `StartConnected`, so it is null in `Dispose` when a test fails before
        /// connecting.
        /// </summary>
        InstrumentServer instrument;

        public SettingsTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            ConnectionTests.Stop(host, instrument);
        }

        /// <summary>
        /// Every read goes to the one device settings object, so a value one test leaves there is
        /// seen by the next test in the collection.
        /// </summary>
        static CYMEVIA700Settings Settings { get { return CYMEVIA700Core.CYMEVIADevice.settings; } }

        /// <summary>Starts the app and connects it to the instrument from the connection page.</summary>
        void StartConnected()
        {
            instrument = ConnectionTests.StartConnected(host);
        }

        /// <summary>Opens the test settings page with the settings button of the test selection.</summary>
        string OpenTestSettings()
        {
            // Fixes the numeric control type before the pages open, whatever an earlier test left
            // in the shared settings.
            Settings.Type_NUM_CONTROL = DeviceSettings.TYPE_CONTROL.PAD_CONTROL;
            Do("tap Execute test");
            host.WaitFor("(FormSelectTestToRun)");
            Do("tap menu24.png");
            Do("tap sett");
            return host.WaitFor("(FormTestSettings)");
        }

        /// <summary>A touch that must reach something on the screen.</summary>
        void Do(string _command)
        {
            string r = host.Do(_command);
            // On failure, the message carries the command, the host's reply and the whole screen.
            Assert.True(r.StartsWith("tapped") || r.StartsWith("typed"), _command + " -> " + r + "\n" + host.Screen());
        }

        /// <summary>The number of the screen item whose text is _text, plus _offset.</summary>
        static int Item(string _screen, string _text, int _offset = 0)
        {
            // Takes the first line whose text after its first ": " equals _text exactly; e.g. "12
            // label: Station:" gives 12, and with _offset 1 gives 13, the item after the label.
            // `First` throws when no line matches.
            string line = _screen.Split('\n').First(l => l.Contains(": ") && l.Substring(l.IndexOf(": ") + 2) == _text);
            return int.Parse(line.Substring(0, line.IndexOf(' '))) + _offset;
        }

        static int Entry(string _screen)
        {
            // Takes the last line holding " entry:", e.g. "31 entry: 100" gives 31.
            return int.Parse(_screen.Split('\n').Last(l => l.Contains(" entry:")).Split(' ')[0]);
        }

        /// <summary>Reads variable _id back from the instrument (command 0x11) through the app's core.</summary>
        static object ReadBack(ushort _id)
        {
            CMDRecvFromIRQ answer = null;
            var got = new ManualResetEventSlim();
            WinMSG.EventWM_Message handler = (msg, data, w, l) =>
            {
                // Filters on answer code 0x11 and the asked variable, so other core traffic is
                // ignored; `answer` is set before `Set` releases the wait.
                if (data?.objectData is CMDRecvFromIRQ cmd && cmd.cmdRecv == 0x11 && cmd.variable_Id == _id) { answer = cmd; got.Set(); }
            };
            // Subscribes before `Get` is sent, so an answer that comes back at once is not missed.
            WinMSG.FireEventWM_Message += handler;
            try
            {
                CYMEVIA700Core.BPC700.Get(_id);
                Assert.True(got.Wait(5000));
                return answer.GetValue();
            }
            finally
            {
                // Unsubscribes even when the wait fails, so later messages never reach this
                // handler.
                WinMSG.FireEventWM_Message -= handler;
            }
        }

        [Fact]
        public void MainSettings_ChangedAndAccepted_AreStillThereAfterRestart()
        {
            StartConnected();
            Do("tap Settings");
            string screen = host.WaitFor("(FormMainSettings)");
            Do("type " + Item(screen, "Station:", 1) + " North yard");
            Do("type " + Item(screen, "Operator:", 1) + " A. Ruiz");
            Do("type " + Item(screen, "Language:", 1) + " Español");
            // Chooses wheel control, which must still be set after the restart.
            Do("tap Wheel");
            Do("tap OK");
            host.WaitFor("(MainForm)");
            Assert.Equal("North yard", Settings.testSettings.NombreEstacion);

            // A new start: only what the settings file holds comes back.
            ConnectionTests.Stop(host, instrument);
            // Clears the in-memory station name and control type, so the values checked after the
            // restart can only come from what was saved.
            Settings.NombreEstacion_Global = "";
            Settings.Type_NUM_CONTROL = DeviceSettings.TYPE_CONTROL.PAD_CONTROL;
            StartConnected();
            Do("tap Settings");
            screen = host.WaitFor("(FormMainSettings)");

            Assert.Contains("entry: North yard", screen);
            Assert.Contains("entry: A. Ruiz", screen);
            Assert.Contains("picker: Español", screen);
            Assert.Equal(DeviceSettings.TYPE_CONTROL.WHEEL_CONTROL, Settings.Type_NUM_CONTROL);
        }

        [Fact]
        public void TestSettings_Accepted_InstrumentHoldsOperationDurationsAndRecordLength()
        {
            StartConnected();
            string screen = OpenTestSettings();
            Do("tap C-O");
            Do("tap " + Item(screen, "1600"));
            Do("tap " + Item(screen, "Close duration", 1));
            screen = host.WaitFor("button: Done");
            Do("type " + Entry(screen) + " 150");
            Do("tap " + Item(screen, "Open duration", 1));
            Do("type " + Entry(screen) + " 35");
            Do("tap Done");
            Do("tap OK");
            host.WaitFor("(FormSelectTestToRun)");

            // Polls until the last value typed is in the instrument before the other variables are
            // read once. `ReadBack` returns a boxed value, so the expected byte and short types
            // must match exactly for `Assert.Equal` to pass.
            Assert.True(SpinWait.SpinUntil(() => Convert.ToInt32(ReadBack(11)) == 35, 5000));
            Assert.Equal((byte)4, ReadBack(7));
            Assert.Equal((short)150, ReadBack(10));
            Assert.Equal((byte)4, ReadBack(14));
        }

        [Fact]
        public void TestSettings_TypedValueOutOfRange_IsRefused()
        {
            StartConnected();
            string screen = OpenTestSettings();
            int campo = Item(screen, "Close duration", 1);
            // The field's whole line before editing, found by its leading item number.
            string antes = host.Screen().Split('\n').First(l => l.StartsWith(campo + " "));
            Do("tap " + campo);
            screen = host.WaitFor("button: Done");

            Do("type " + Entry(screen) + " 5000");

            host.WaitFor("Value out of range (1 - 999)");
            host.Do("answer OK");
            // The appended "\n" matches the whole line, so the field still shows its old value.
            Assert.Contains(antes + "\n", host.Screen());
        }

        [Fact]
        public void NumericField_TapThenEncoderSteps_ChangeTheDigitUnderTheCursor()
        {
            StartConnected();
            string screen = OpenTestSettings();
            int campo = Item(screen, "Interval 1", 1);
            Do("tap " + campo);
            // Clearing to 0 first makes the result depend only on the steps below.
            Do("type " + Entry(host.WaitFor("button: Done")) + " 0");

            Do("tap +");                    // thousands
            host.Do("wait 200");
            Do("tap >");
            Do("tap >");
            Do("tap +");                    // tens
            Do("tap +");
            Do("tap -");
            host.Do("wait 200");

            // 0, plus 1 at thousands gives 1000; two moves right reach tens; plus, plus, minus
            // adds one ten, so the result is 1010.
            Assert.Contains(campo + " label: 1010\n", host.WaitFor(campo + " label: 1010"));
        }
    }
}
