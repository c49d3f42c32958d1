using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CyreTo;
using Instrument;
using LicenceServer;
using QuasarCORE.classes;
using QuasarCORE.clases.LockData;
using Seltetec;
using Seltetec.Componentes;
using Seltetec.Libreria;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>Tests that start the instrument stand-in: it uses the fixed ports 6501/1661/1662, and the
    /// device object of 002 is one per process, so they never run in parallel with each other.</summary>
    [CollectionDefinition(NAME, DisableParallelization = true)]
    public class InstrumentCollection : ICollectionFixture<LoopbackFixture>
    {
        /// <summary>
        /// The [Collection] attributes of the instrument test classes name this constant.
        /// </summary>
        public const string NAME = "Instrument";
    }

    /// <summary>Points 002 at this machine and starts the licence stand-in once.</summary>
    public class LoopbackFixture : IDisposable
    {
        /// <summary>
        /// Public so tests can compare its Requests counter before and after a licence check.
        /// </summary>
        public readonly LockDataServer Licence;
        /// <summary>
        /// The process id in the name keeps separate test processes from sharing files; Dispose
        /// deletes the folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "landabex-tests-" + Environment.ProcessId);

        public LoopbackFixture()
        {
            // Port 0 lets the operating system choose a free port. The probe is stopped at once so
            // that LockDataServer can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Licence = new LockDataServer(port);
            Licence.Start();
            Environment.SetEnvironmentVariable("LANDABEX_DISCOVERY_ADDRESS", "127.0.0.1");
            Environment.SetEnvironmentVariable("LANDABEX_DEVICE_IP", "127.0.0.1");
            Environment.SetEnvironmentVariable("LANDABEX_PING_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("LANDABEX_LICENCE_URL", Licence.Url);
            // The app's own files (its start sets its root in here), and those of 002 before it.
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            UtilPath.setPathRoot(folder);
        }

        public void Dispose()
        {
            Licence.Stop();
            // An IOException from a file still in use is swallowed, so cleanup never fails the
            // run.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    [Collection(InstrumentCollection.NAME)]
    public class CyreToTests
    {
        readonly LoopbackFixture fixture;

        public CyreToTests(LoopbackFixture _fixture)
        {
            fixture = _fixture;
        }

        /// <summary>
        /// Shorthand for the process-wide device object that every test here shares.
        /// </summary>
        static CYMEVIA700Device Device { get { return CYMEVIA700Core.CYMEVIADevice; } }

        /// <summary>
        /// Polls every 20 ms. It returns false after ms milliseconds instead of throwing, so
        /// callers either assert on the result or, like RunTest, ignore it.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>An instrument stand-in with the app connected and initialised as ControladorConexion does it.</summary>
        sealed class Session : IDisposable
        {
            public readonly InstrumentServer Instrument;
            /// <summary>
            /// Filled from the message event and read by the test thread; every access locks the
            /// list.
            /// </summary>
            public readonly List<CMDRecvFromIRQ> Received = new List<CMDRecvFromIRQ>();
            /// <summary>
            /// Kept in a field so Dispose can unsubscribe the same delegate.
            /// </summary>
            readonly WinMSG.EventWM_Message handler;

            public Session(InstrumentOptions options)
            {
                Instrument = new InstrumentServer(options);
                Instrument.Start();
                handler = (msg, data, w, l) =>
                {
                    if (data?.objectData is CMDRecvFromIRQ cmd) lock (Received) Received.Add(cmd);
                };
                // Subscribing before connecting makes sure that no reply sent during connection or
                // initialisation is missed.
                WinMSG.FireEventWM_Message += handler;
                // Connect, the IOevent and IOControl setup, then InitializeDevice, in that order.
                Assert.True(Device.ConnectToDevice("127.0.0.1"));
                IOevent.Init();
                Device.Targets.IOControl.Init();
                Assert.True(Device.InitializeDevice());
            }

            /// <summary>Starts a time test and returns the status codes the app receives until it ends.</summary>
            public List<byte> RunTest()
            {
                var statuses = new List<byte>();
                // Clears earlier messages so only this run's status reports are counted.
                lock (Received) Received.Clear();
                Device.Targets.BPC700.SendStartFunction(0);
                // Each poll rebuilds the list from every 0x2A message. The low nibble of byte 13
                // gives the number of statuses, which sit at bytes 1 onward; with byte 13 = 0x02,
                // bytes 1 and 2 are taken. Polling stops on status 4 or 225, or after 5 s, and
                // whatever was gathered is returned.
                WaitFor(() =>
                {
                    statuses.Clear();
                    lock (Received)
                        foreach (var m in Received)
                            if (m.cmdRecv == 0x2A)
                                for (int i = 0; i < (m.dataRecv[13] & 0x0F); i++) statuses.Add(m.dataRecv[1 + i]);
                    return statuses.Contains(4) || statuses.Contains(225);
                });
                return statuses;
            }

            public void Dispose()
            {
                Device.CloseConnectionByUser();
                WinMSG.FireEventWM_Message -= handler;
                Instrument.Stop();
            }
        }

        [Fact]
        public void Discovery_finds_the_instrument_at_loopback_with_its_serial()
        {
            var instrument = new InstrumentServer(new InstrumentOptions { SerialNumber = "246813" });
            instrument.Start();
            try
            {
                var finished = new ManualResetEventSlim();
                UDPDeviceDetection.EventListenFinished done = any => finished.Set();
                Device.conexionUDP.FireEventListenFinished += done;
                Assert.True(Device.conexionUDP.Fire_Identificacion_de_MENTOR_UDP("127.0.0.1"));
                Assert.True(finished.Wait(10000));
                Device.conexionUDP.FireEventListenFinished -= done;

                var found = Assert.Single(Device.conexionUDP.GetList());
                Assert.Equal("127.0.0.1", found.DireccionIP);
                Assert.Equal("246813", found.SerialNumber);
                Assert.Equal("CYMEVIA-700-TR", found.ModelDevice);
            }
            finally
            {
                instrument.Stop();
            }
        }

        [Fact]
        public void Connect_and_initialize_read_firmware_and_serial()
        {
            using (new Session(new InstrumentOptions { SerialNumber = "246813", FirmwareVersion = 2.5f }))
            {
                // The serial is read during initialisation, as a uint. The main bus firmware
                // version arrives later, so it is polled.
                Assert.Equal(246813u, Versiones_software.SerialNumber);
                Assert.True(WaitFor(() => Versiones_mentor_software.MainBus == 2.5f));
                Assert.True(Versiones_hardware.Is700Model);
            }
        }

        [Fact]
        public void Variable_written_is_read_back()
        {
            using (var s = new Session(new InstrumentOptions()))
            {
                // Writes 1234 through the close-duration setter, then asks for variable 10; the
                // reply with command 0x11 and that id must carry 1234 as a short.
                Assert.True(Device.Targets.BPC700.SendCloseDurationConfig(1234));
                lock (s.Received) s.Received.Clear();
                Device.Targets.BPC700.Get(10);

                CMDRecvFromIRQ answer = null;
                Assert.True(WaitFor(() => { lock (s.Received) answer = s.Received.Find(m => m.cmdRecv == 0x11 && m.variable_Id == 10); return answer != null; }));
                Assert.Equal((short)1234, answer.GetValue());
            }
        }

        [Fact]
        public async Task Lock_record_locks_the_instrument_and_licence_check_fails()
        {
            using (var s = new Session(new InstrumentOptions { LockId = 5 }))
            {
                var mainbus = Device.Targets.Mainbus;
                DateTime yesterday = DateTime.Today.AddDays(-1);

                // A record with a newer Id that locks the unit since yesterday: the instrument refuses the test.
                Assert.True(mainbus.BPC_WriteDataForLOCKED(new LockDataEnc { Id = "6", CodCmd = "3", Funcion = "0", dateTimeAction = yesterday }));
                Assert.Equal(new byte[] { 225 }, s.RunTest());

                // The licence service refuses the lock-data check, so the locked flag is not cleared.
                int calls = fixture.Licence.Requests;
                SOAPController.Instancia.IsDeviceLocked = true;
                await SOAPController.Instancia.StartCheckForcedAfterConnection(false, Versiones_mentor_software.stringSerialNumber);
                Assert.True(fixture.Licence.Requests > calls);
                Assert.True(SOAPController.Instancia.IsDeviceLocked);
            }
        }

        [Fact]
        public void Settings_are_saved_and_loaded()
        {
            // Needs no instrument; only the device object's settings file is used.
            var settings = Device.settings;
            settings.Init();
            settings.NombreEstacion_Global = "North substation";
            settings.testSettings.CalibracionVRef = 1.0125f;
            Assert.True(settings.Save());
            settings.NombreEstacion_Global = "changed";

            Assert.True(settings.Load());
            // Load replaces Device.settings with a new object holding the saved values, so the
            // "changed" name on the old object is not kept.
            Assert.NotSame(settings, Device.settings);
            Assert.Equal("North substation", Device.settings.NombreEstacion_Global);
            Assert.Equal(1.0125f, Device.settings.testSettings.CalibracionVRef);
        }
    }
}
