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
        /// <summary>
        /// OFFICE is the ordinary network in the fake Wi-Fi list; HOTSPOT is the instrument's own
        /// network in that list.
        /// </summary>
        internal const string OFFICE = "Office";
        internal const string HOTSPOT = "SELLEZO_LANDABEX_123456";

        /// <summary>
        /// xUnit makes a new instance for every test, so each test has a fresh Host; instrument is
        /// set only by tests that start one.
        /// </summary>
        readonly Host host = new Host();
        InstrumentServer instrument;

        /// <summary>
        /// Takes the collection's shared LoopbackFixture, which points the app at loopback; the
        /// instance itself is not kept.
        /// </summary>
        public ConnectionTests(LoopbackFixture _fixture)
        {
        }

        public void Dispose()
        {
            // Stop accepts a null instrument, so tests that never start one are torn down the same
            // way.
            Stop(host, instrument);
        }

        /// <summary>
        /// Starts the instrument stand-in and the app with the tablet on an office Wi-Fi (the
        /// instrument's hotspot also in range), opens the connection page, searches the network,
        /// picks the instrument and connects. Returns on the main menu with its buttons enabled.
        /// </summary>
        internal static InstrumentServer StartConnected(Host host, InstrumentOptions options = null)
        {
            // A null options argument gives default InstrumentOptions (serial 123456, as the
            // hotspot tests show).
            InstrumentServer instrument = new InstrumentServer(options ?? new InstrumentOptions());
            instrument.Start();
            StartOnConnectionPage(host);
            host.Do("tap Search CYMEVIA in the network");
            // WaitFor returns the screen once the loopback row of the search result appears;
            // Number then takes that row's item number for the pick command.
            string screen = host.WaitFor("IP address: 127.0.0.1", 10000);
            host.Do("pick " + Number(screen, "IP address: 127.0.0.1"));
            host.Do("tap Connect");
            // The trailing line break matches only the enabled button, because a disabled one
            // reads "button: Execute test (disabled)".
            host.WaitFor("button: Execute test\n", 15000);
            return instrument;
        }

        /// <summary>Starts the app as StartConnected does and opens the connection page.</summary>
        internal static string StartOnConnectionPage(Host host, string connectedSsid = OFFICE)
        {
            // Lists two networks separated by ';'. The hotspot carries its security flags after
            // '|'; the office network has none.
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI", HOTSPOT + "|[WPA2-PSK-CCMP][ESS];" + OFFICE);
            // Passing HOTSPOT puts the tablet on the instrument's own network, and the page then
            // offers to connect at once (see the Hotspot tests).
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI_CONNECTED", connectedSsid);
            // A new process of the app checks the firmware list once after its first connection.
            ObleLix.clases.StatusLANDABEX.IsTargetsVersionCheckingRequired = true;
            host.Start();
            // The disabled Execute test button shows that start-up has finished with no
            // connection. Only then is the toolbar's conectivityOFF icon tapped to open the page.
            host.WaitFor("Execute test (disabled)", 15000);
            host.Do("tap conectivityOFF");
            // Returns the opened page's screen text, so callers can assert on the initial Wi-Fi
            // labels.
            return host.WaitFor("(ConnectionPage)");
        }

        /// <summary>Ends the app, the device link and the instrument, as the process end would.</summary>
        internal static void Stop(Host host, InstrumentServer instrument)
        {
            // The host goes first, then the device link is closed only if it is still up, and the
            // instrument stops last.
            host.Stop();
            if (CYMEVIA700Core.CYMEVIADevice.EstaConectado)
                CYMEVIA700Core.CYMEVIADevice.CloseConnection(false);
            instrument?.Stop();
            // The environment is cleared before HostSettings.Load, so the reload no longer sees
            // the test's Wi-Fi list.
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI", null);
            Environment.SetEnvironmentVariable("LANDABEX_HOST_WIFI_CONNECTED", null);
            StandIns.HostSettings.Load();
            // The close flag is raised for 50 ms and then cleared, so code that watches it sees an
            // application close before the next test starts the app again.
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = true;
            System.Threading.Thread.Sleep(50);
            CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion = false;
        }

        /// <summary>
        /// Answers the link-lost alert. Earlier app starts in this test process left their connection
        /// controllers listening to the one device object, so each of them shows the alert too.
        /// </summary>
        internal static void AnswerLinkLost(Host host)
        {
            host.WaitFor("The connection with the instrument was lost.");
            // The pause lets the alerts from every listening controller appear. Each "answer OK"
            // closes one, and the loop repeats until no Warning alert is left.
            System.Threading.Thread.Sleep(300);
            while (host.Screen().Contains("alert: Warning"))
                host.Do("answer OK");
        }

        /// <summary>Waits until the wait message (loading indicator) is gone.</summary>
        internal static void WaitLoadingGone(Host host)
        {
            // Gives up silently after 10 s; the caller carries on and fails on its own next wait
            // if the indicator never went away.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (host.Screen().Contains("loading:") && sw.ElapsedMilliseconds < 10000)
                System.Threading.Thread.Sleep(100);
        }

        /// <summary>The number the host's screen gives the first line that contains text.</summary>
        internal static string Number(string screen, string text)
        {
            // A text ending in a line break must end the line ("button: Connect\n" is not "... (disabled)").
            foreach (string line in screen.Split('\n'))
                if (text.EndsWith("\n") ? line.TrimEnd('\r').EndsWith(text.TrimEnd('\n')) : line.Contains(text))
                    return line.Split(' ')[0];
            // Example: with text "button: Connect\n", the line "7 button: Connect" gives "7",
            // while "7 button: Connect (disabled)" is skipped. If no line matches, the throw
            // includes the whole screen.
            throw new Xunit.Sdk.XunitException("not on screen: " + text + "\n" + screen);
        }

        /// <summary>
        /// Connects with serial 654321 and expects it as a label next to the model name, with
        /// Settings enabled and the device object connected. No firmware message appears here,
        /// unlike with firmware 1.2 below.
        /// </summary>
        [Fact]
        public void SearchNetworkAndConnect_MainMenuEnabledWithNameAndSerial()
        {
            instrument = StartConnected(host, new InstrumentOptions { SerialNumber = "654321" });

            string screen = host.WaitFor("label: 654321");
            Assert.Contains("label: CYMEVIA-700-TR", screen);
            Assert.Contains("toolbar: conectivityON", screen);
            Assert.Contains("button: Settings\n", screen);
            Assert.True(CYMEVIA700Core.CYMEVIADevice.EstaConectado);
            Assert.DoesNotContain("firmware", host.Screen());
        }

        /// <summary>
        /// Changes the connected SSID in the host settings while the page is open. The 7 s wait
        /// covers one 5 s refresh plus margin.
        /// </summary>
        [Fact]
        public void OpenPage_ShowsWifiStatusAndRefreshesItEvery5s()
        {
            string screen = StartOnConnectionPage(host);
            Assert.Contains("label: \"Office\"", screen);
            Assert.Contains("label: Disconnected", screen);

            StandIns.HostSettings.ConnectedSsid = "Workshop";

            host.WaitFor("label: \"Workshop\"", 7000);
        }

        /// <summary>
        /// The Wi-Fi list holds both networks, but the search shows only the instrument's hotspot
        /// row.
        /// </summary>
        [Fact]
        public void SearchWifi_ListsOnlyTheInstrumentNetworks()
        {
            StartOnConnectionPage(host);

            host.Do("tap Search CYMEVIA Wi-Fi networks");

            string screen = host.WaitFor("row: " + HOTSPOT);
            Assert.DoesNotContain("row: " + OFFICE, screen);
        }

        /// <summary>
        /// Location is turned off after the page is open. The search then gives a Warning alert and
        /// no rows.
        /// </summary>
        [Fact]
        public void SearchWifi_WithLocationOff_WarnsAndListsNothing()
        {
            StartOnConnectionPage(host);
            StandIns.HostSettings.GpsEnabled = false;

            host.Do("tap Search CYMEVIA Wi-Fi networks");

            Assert.Contains("alert: Warning", host.WaitFor("alert:"));
            Assert.DoesNotContain("row:", host.Screen());
        }

        [Fact]
        public void FirmwareCheckAtBoot_OlderInstrumentFirmware_Warns()
        {
            instrument = StartConnected(host, new InstrumentOptions { FirmwareVersion = 1.2f });

            host.WaitFor("firmware is older than the version shipped");
        }

        /// <summary>
        /// With the tablet already on the hotspot, answering Yes to the page's offer connects with
        /// no search. The default serial 123456 then shows on the main menu.
        /// </summary>
        [Fact]
        public void Hotspot_TabletOnTheInstrumentNetwork_PageOffersConnectAndConnects()
        {
            instrument = new InstrumentServer(new InstrumentOptions());
            instrument.Start();
            StartOnConnectionPage(host, HOTSPOT);

            host.WaitFor("Connect to it now?");
            host.Do("answer Yes");

            string screen = host.WaitFor("button: Execute test\n", 15000);
            Assert.Contains("label: 123456", screen);
            Assert.Contains("toolbar: conectivityON", screen);
        }

        /// <summary>
        /// Declining the offer, then picking the hotspot row from a Wi-Fi search and tapping
        /// Connect, also reaches the enabled main menu.
        /// </summary>
        [Fact]
        public void Hotspot_SelectTheInstrumentSsidAndConnect()
        {
            instrument = new InstrumentServer(new InstrumentOptions());
            instrument.Start();
            StartOnConnectionPage(host, HOTSPOT);
            host.WaitFor("Connect to it now?");
            host.Do("answer No");

            host.Do("tap Search CYMEVIA Wi-Fi networks");
            string screen = host.WaitFor("row: " + HOTSPOT);
            host.Do("pick " + Number(screen, "row: " + HOTSPOT));
            host.Do("tap Connect");

            Assert.Contains("label: 123456", host.WaitFor("button: Execute test\n", 15000));
        }

        /// <summary>
        /// Disconnecting from the page returns to MainForm with the link-lost alert, the disabled
        /// menu, the OFF toolbar icon and the device object no longer connected.
        /// </summary>
        [Fact]
        public void Disconnect_AlertsAndDisablesTheMainMenu()
        {
            instrument = StartConnected(host);
            host.Do("tap conectivityON");
            host.WaitFor("(ConnectionPage)");

            host.Do("tap Disconnect");

            string screen = host.WaitFor("The connection with the instrument was lost.");
            Assert.Contains("(MainForm)", screen);
            Assert.Contains("button: Execute test (disabled)", screen);
            Assert.Contains("toolbar: conectivityOFF", screen);
            Assert.False(CYMEVIA700Core.CYMEVIADevice.EstaConectado);
        }

        [Fact]
        public void LinkLost_InstrumentStops_AlertsAndDisablesTheMainMenu()
        {
            instrument = StartConnected(host);

            instrument.Stop();

            string screen = host.WaitFor("The connection with the instrument was lost.", 15000);
            Assert.Contains("button: Settings (disabled)", screen);
            Assert.Contains("label: CYMEVIA-X00-TX", screen);
        }

        /// <summary>
        /// The first connection stores an entry "Device/SN: serial | Ethernet(ip)". After a
        /// disconnect, the test reconnects from that entry through the marcador menu, then deletes
        /// it there.
        /// </summary>
        [Fact]
        public void SavedConnections_KeptOnConnect_ReconnectFromThem_Delete()
        {
            instrument = StartConnected(host, new InstrumentOptions { SerialNumber = "246810" });
            host.Do("tap conectivityON");
            host.WaitFor("(ConnectionPage)");
            host.Do("tap Disconnect");
            AnswerLinkLost(host);
            host.Do("tap conectivityOFF");
            host.WaitFor("(ConnectionPage)");

            host.Do("tap marcador");
            string screen = host.WaitFor("row: Device/SN: 246810 | Ethernet(127.0.0.1)");
            host.Do("pick " + Number(screen, "Device/SN: 246810"));
            // Number with "button: Connect\n" finds the enabled Connect button among the screen's
            // items, skipping any disabled one.
            host.Do("tap " + Number(host.Screen(), "button: Connect\n"));
            Assert.Contains("label: 246810", host.WaitFor("button: Execute test\n", 15000));

            host.Do("tap conectivityON");
            host.WaitFor("(ConnectionPage)");
            // The menu item toggles: the menu left open by the reconnect is closed by this first tap.
            host.Do("tap marcador");
            if (!host.Screen().Contains("Saved connections:"))
                host.Do("tap marcador");
            screen = host.WaitFor("Device/SN: 246810");
            host.Do("pick " + Number(screen, "Device/SN: 246810"));
            host.Do("tap Delete");
            Assert.DoesNotContain("Device/SN: 246810", host.Screen());
            // Closing and reopening the menu redraws the list, so the final check reads a fresh
            // list rather than the one just edited.
            host.Do("tap marcador");
            host.Do("tap marcador");
            Assert.DoesNotContain("Device/SN: 246810", host.WaitFor("Saved connections:"));
        }

        /// <summary>
        /// Connects, then opens the instrument's network settings from the connection page's
        /// settings icon and returns that page's screen.
        /// </summary>
        string OpenNetworkSettings()
        {
            instrument = StartConnected(host);
            host.Do("tap conectivityON");
            host.WaitFor("(ConnectionPage)");
            host.Do("tap settings");
            return host.WaitFor("(SettingConnectionPage)");
        }

        [Fact]
        public void NetworkSettings_GetShowsTheInstrumentValues_SendChangesThem()
        {
            OpenNetworkSettings();
            host.Do("tap Get");
            string screen = host.WaitFor("entry: 192.168.1.50");
            WaitLoadingGone(host);
            Assert.Contains("entry: office", screen);

            host.Do("type " + Number(screen, "entry: 192.168.1.50") + " 192.168.7.77");
            host.Do("type " + Number(screen, "entry: Office") + " Lab");
            host.Do("type " + Number(screen, "entry: office") + " pa55");
            host.Do("tap Send");
            host.WaitFor("Process OK.");
            host.Do("answer Close");
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(new[] { "192.168.7.77", "255.255.255.0", "192.168.1.1", "192.168.1.1", "0", "Lab", "70613535", "2" },
                instrument.NetworkSettings(InstrumentServer.NET_PORT_WIFI));

            host.Do("type " + Number(screen, "entry: 192.168.1.50") + " 1.2.3.4");
            host.Do("tap Get");
            host.WaitFor("entry: 192.168.7.77");
        }

        [Fact]
        public void NetworkSettings_InvalidIP_IsRefusedAndNothingSent()
        {
            string screen = OpenNetworkSettings();
            host.Do("tap Get");
            screen = host.WaitFor("entry: 192.168.1.50");
            WaitLoadingGone(host);

            host.Do("type " + Number(screen, "entry: 192.168.1.50") + " 192.168.7");
            host.Do("tap Send");

            host.WaitFor("Some field in TCP settings are not valid.");
            Assert.Equal("192.168.1.50", instrument.NetworkSettings(InstrumentServer.NET_PORT_WIFI)[0]);
        }
    }
}
