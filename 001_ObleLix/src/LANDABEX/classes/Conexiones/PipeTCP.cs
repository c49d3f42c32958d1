using LANDABEX.classes.interfaces;
using ObleLix.clases.Conexiones;

namespace LANDABEX.classes.Conexiones
{
    /// <summary>
    /// IOControl codes of the instrument's network-settings exchange, sent with the port (1 Wi-Fi,
    /// 2 Ethernet) as subcommand. The instrument stand-in answers the same codes.
    /// </summary>
    enum ESubcommandsCom
    {
        subcommand_SEND = 30,
        subcommand_GET = 31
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
    /// Data pipe (TCP 1662) of the network settings page: in modoBufferFile it gathers the
    /// instrument's settings text for the listener. Receiving is written with the network
    /// settings job.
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
    }
}
