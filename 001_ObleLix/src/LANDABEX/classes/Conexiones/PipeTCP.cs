using LANDABEX.classes.interfaces;
using ObleLix.clases.Conexiones;
using System.Text;
using Xamarin.Forms;

namespace LANDABEX.classes.Conexiones
{
    /// <summary>
    /// IOControl codes of the instrument's network-settings exchange, sent with the port (1 Wi-Fi,
    /// 2 Ethernet) as subcommand. The USB file manager's IOControl codes run 9..24 but skip 20 and
    /// 21 (CTES_Communication); these two take that gap. The instrument stand-in answers the same
    /// codes.
    /// </summary>
    enum ESubcommandsCom
    {
        subcommand_SEND = 20,
        subcommand_GET = 21
    }

    /// <summary>
    /// Order of the fields in the network-settings text, one per CRLF-separated line.
    /// </summary>
    enum EconfigDatosTCP
    {
        IPADDRESS = 0,
        NETMASK,
        GATEWAY,
        DNS,
        DHCP,
        SSID2CONNECT,
        PASSWORD,
        SECURITY
    }

    /// <summary>
    /// Data pipe (TCP 1662). Text mode, of the network settings page: the instrument writes text
    /// blocks ended by '$'. In modoBufferFile (after a GET) a block is the settings text, handed to
    /// the listener; otherwise a block starting with one '#' is a command whose characters 1-2
    /// are the IOControl code it answers: the answer to a SEND means the instrument waits for the
    /// settings text, which the listener then writes.
    /// </summary>
    internal partial class PipeTCP : PIPEConnection
    {
        internal bool modoBufferFile;
        protected IListenerCMD listener;

        internal PipeTCP() : base()
        {
        }

        internal void setListener(IListenerCMD _listener)
        {
            listener = _listener;
        }

        /// <summary>
        /// Takes a whole text block, if any, out of bufferRecieved (called by the receive loop).
        /// </summary>
        void ProcesarTexto()
        {
            string bloque = null;
            lock (bufferRecieved)
            {
                // The 0xFF bytes are the pipe's acknowledgements of what the app wrote, not text.
                while (bufferRecieved.Count > 0 && bufferRecieved[0] == 0xFF)
                    bufferRecieved.RemoveAt(0);
                int fin = bufferRecieved.IndexOf((byte)'$');
                bool esComando = bufferRecieved.Count >= 2 && bufferRecieved[0] == '#' && bufferRecieved[1] != '#';
                if (fin >= 0 && (modoBufferFile || esComando))
                {
                    bloque = Encoding.ASCII.GetString(bufferRecieved.GetRange(0, fin).ToArray());
                    bufferRecieved.RemoveRange(0, fin + 1);
                }
            }
            if (bloque == null)
                return;

            if (modoBufferFile)
            {
                // The page's fields are filled on the main thread; the flag follows, so the waiting
                // Get sees the fields already filled.
                Device.BeginInvokeOnMainThread(() =>
                {
                    listener.getDataAsync(bloque);
                    listener.datosRecibidos = true;
                });
            }
            else if (bloque.Length >= 3 && bloque.Substring(1, 2) == ((int)ESubcommandsCom.subcommand_SEND).ToString("D2"))
                listener.sendDataAsync();
        }
    }
}
