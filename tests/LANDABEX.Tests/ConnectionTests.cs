using System;
using AndroidHost;
using Instrument;
using Seltetec.Componentes;
using Xunit;

namespace LANDABEX.Tests
{
    /// <summary>
    /// The connection page driven from the host as a user drives it: search, connect, disconnect,
    /// saved connections and the instrument's network settings, against the instrument stand-in.
    /// </summary>
    [Collection(InstrumentCollection.NAME)]
    public class ConnectionTests : IDisposable
    {
        internal const string OFFICE = "Office";
        internal const string HOTSPOT = "SELLEZO_LANDABEX_123456";

        readonly Host host = new Host();
        InstrumentServer instrument;

        public ConnectionTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            Stop(host, instrument);
        }

        /// <summary>
        /// Starts the instrument stand-in and the app with the tablet on an office Wi-Fi (the
        /// instrument's hotspot also in range), opens the connection page, searches the network,
        /// picks the instrument and connects. Returns on the main menu with its buttons enabled.
        /// </summary>
        internal static InstrumentServer StartConnected(Host host, InstrumentOptions options = null)
        {
            InstrumentServer instrument = new InstrumentServer(options ?? new InstrumentOptions());
            instrument.Start();
            StartOnConnectionPage(host);
            host.Do("tap Search CYMEVIA in the network");
            string screen = host.WaitFor("IP address: 127.0.0.1", 10000);
            host.Do("pick " + Number(screen, "IP address: 127.0.0.1"));
            host.Do("tap Connect");
            host.WaitFor("button: Execute test\n", 15000);
            return instrument;
        }

        /// <summary>Starts the app as StartConnected does and opens the connection page.</summary>
        internal static string StartOnConnectionPage(Host host)
        {
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI", HOTSPOT + "|[WPA2-PSK-CCMP][ESS];" + OFFICE);
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI_CONNECTED", OFFICE);
            host.Start();
            host.WaitFor("Execute test (disabled)", 15000);
            host.Do("tap conectivityOFF");
            return host.WaitFor("(ConnectionPage)");
        }

        /// <summary>Ends the app, the device link and the instrument, as the process end would.</summary>
        internal static void Stop(Host host, InstrumentServer instrument)
        {
            host.Stop();
            if (CYMEVIA700Core.CYMEVIADevice.EstaConectado)
                CYMEVIA700Core.CYMEVIADevice.CloseConnection(false);
            instrument?.Stop();
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI", null);
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI_CONNECTED", null);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
        }

        /// <summary>The number the host's screen gives the first line that contains text.</summary>
        internal static string Number(string screen, string text)
        {
            foreach (string line in screen.Split('\n'))
                if (line.Contains(text))
                    return line.Split(' ')[0];
            throw new Xunit.Sdk.XunitException("not on screen: " + text + "\n" + screen);
        }

        [Fact]
        public void SearchNetworkAndConnect_MainMenuEnabledWithNameAndSerial()
        {
            instrument = StartConnected(host, new InstrumentOptions { SerialNumber = "654321" });

            string screen = host.WaitFor("label: 654321");
            Assert.Contains("label: CYMEVIA-700-TR", screen);
            Assert.Contains("toolbar: conectivityON", screen);
            Assert.Contains("button: Settings\n", screen);
            Assert.True(CYMEVIA700Core.CYMEVIADevice.EstaConectado);
        }
    }
}
