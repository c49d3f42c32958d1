// Stand-in for the breaker analyzer instrument: its network settings (Wi-Fi and Ethernet adapters),
// which the app's network settings page reads (IOControl 21) and writes (IOControl 20), with the
// port as subcommand and the settings as text on the pipe (TCP 1662).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Instrument
{
    public partial class InstrumentServer
    {
        public const int IOCONTROL_NET_SEND = 20, IOCONTROL_NET_GET = 21;
        public const int NET_PORT_WIFI = 1, NET_PORT_ETHERNET = 2;
        const string CRLF = "\r\n";

        // Per port, the fields as they travel: IP, mask, gateway, DNS, DHCP ("1"/"0"), and for
        // Wi-Fi the SSID to join, its password in hex and the security index.
        readonly Dictionary<int, string[]> networkSettings = new Dictionary<int, string[]>
        {
            [NET_PORT_WIFI] = new[] { "192.168.1.50", "255.255.255.0", "192.168.1.1", "192.168.1.1", "0", "Office", "6F6666696365", "2" },
            [NET_PORT_ETHERNET] = new[] { "10.0.0.50", "255.255.255.0", "10.0.0.1", "10.0.0.1", "0" },
        };
        int netSendPort, netSendLength;
        List<byte> netSendData;

        /// <summary>The network settings of a port (1 Wi-Fi, 2 Ethernet) as the instrument keeps them.</summary>
        public string[] NetworkSettings(int port)
        {
            lock (state) return (string[])networkSettings[port].Clone();
        }

        /// <summary>
        /// IOControl with subcommand: "1" + code(2) + port(2) + packet(1) + size(3) + data. GET sends
        /// the port's settings text ended by '$' on the pipe; SEND (data = text length, 4 hex digits)
        /// answers "#20$" on the pipe and keeps the text that then arrives there.
        /// </summary>
        bool HandleNetworkIOControl(int code, string frame)
        {
            if (code != IOCONTROL_NET_SEND && code != IOCONTROL_NET_GET) return false;
            if (frame.Length < 9 || !int.TryParse(frame.Substring(3, 2), out int port) || !networkSettings.ContainsKey(port)
                || !int.TryParse(frame.Substring(6, 3), out int size) || frame.Length < 9 + size)
                return true;
            string data = frame.Substring(9, size);
            string reply;
            lock (state)
            {
                if (code == IOCONTROL_NET_GET)
                    reply = string.Join(CRLF, networkSettings[port]) + CRLF + CRLF + "$";
                else
                {
                    netSendPort = port;
                    netSendLength = Convert.ToInt32(data, 16);
                    netSendData = new List<byte>();
                    reply = "#" + IOCONTROL_NET_SEND.ToString("D2") + "$";
                }
            }
            Run(() => SendTextOnPipe(reply));
            return true;
        }

        /// <summary>Sends text on the newest pipe connection, waiting up to 2 s for the app to connect.</summary>
        void SendTextOnPipe(string text)
        {
            Socket pipe = null;
            int t0 = Environment.TickCount;
            while (pipe == null && Environment.TickCount - t0 < 2000)
            {
                lock (sessions) if (pipeClients.Count > 0) pipe = pipeClients[pipeClients.Count - 1];
                if (pipe == null) Thread.Sleep(10);
            }
            if (pipe == null) { Log("1662: no pipe connection for the network settings"); return; }
            Log("1662 -> " + text);
            try { pipe.Send(Encoding.ASCII.GetBytes(text)); } catch (SocketException) { }
        }

        /// <summary>Bytes received on the pipe: the settings text of a pending SEND.</summary>
        void NetworkPipeData(byte[] buffer, int n)
        {
            lock (state)
            {
                if (netSendData == null) return;
                for (int i = 0; i < n; i++) netSendData.Add(buffer[i]);
                if (netSendData.Count < netSendLength) return;
                string[] campos = Encoding.ASCII.GetString(netSendData.ToArray()).Split(CRLF);
                int cuantos = networkSettings[netSendPort].Length;
                if (campos.Length >= cuantos)
                {
                    networkSettings[netSendPort] = campos[..cuantos];
                    Log("network settings of port " + netSendPort + ": " + string.Join(" ", networkSettings[netSendPort]));
                }
                netSendData = null;
            }
        }
    }
}
