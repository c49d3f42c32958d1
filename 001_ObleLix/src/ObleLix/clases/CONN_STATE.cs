namespace ObleLix.clases
{
    /// <summary>
    /// States that Connection reports to its listener (IUSBConn.setState).
    /// </summary>
    public static class CONN_STATE
    {
        public const short FAIL = 0;                    // join failed, no payload
        public const short LOGIN = 1;                   // joined: { local IP, SSID }
        public const short SSID_SEARCHED = 2;           // scan result: List<Wifi.DataWifi>
        public const short DALBELIO_SSID_SEARCHED = 3;  // instrument networks: List<Wifi.DataWifi>
        public const short IDDLE = 4;                   // nothing pending
        public const short IP_N = 5;                    // still waiting for a local address
    }

    /// <summary>
    /// The same states under the names ControladorConexion.setState reads; each one Connection
    /// sends equals the CONN_STATE value it stands for.
    /// </summary>
    public partial class Connection
    {
        public const short CONNECTION_FINISH_NOT_OK = CONN_STATE.FAIL;
        public const short CONNECTION_IP_DETECTED = CONN_STATE.LOGIN;
        public const short CONNECTION_FINISH_SEARCH_WIFI = CONN_STATE.SSID_SEARCHED;
        public const short CONNECTION_FINISH_SUCCESS = CONN_STATE.DALBELIO_SSID_SEARCHED;
        public const short CONNECTION_END_WIFI = CONN_STATE.IDDLE;
        public const short CONNECTION_NOT_DEFINED = CONN_STATE.IP_N;
        public const short CONNECTION_STATE_WIFI_CHANGED = 6;
        public const short CONNECTION_SET_WIFI_OFF = 7;
        public const short CONNECTION_SET_WIFI_ON = 8;
    }
}
