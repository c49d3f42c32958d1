using System.Net.Sockets;
using System.Text;

namespace SOCKETS
{
    /// <summary>
    /// Debug output by UDP (StatusLANDABEX.DebugBySocket): each text goes as one datagram to a
    /// listener on this machine, port 6060.
    /// </summary>
    public static class SocketUDPDebug
    {
        public static void SendData(string _data)
        {
            using (UdpClient client = new UdpClient())
            {
                byte[] datos = Encoding.UTF8.GetBytes(_data);
                client.Send(datos, datos.Length, "127.0.0.1", 6060);
            }
        }
    }
}
