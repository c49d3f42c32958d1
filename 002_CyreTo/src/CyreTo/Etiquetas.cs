namespace CyreTo
{
    /// <summary>
    /// Text ids (for the app's translation lookup) of the connection page.
    /// </summary>
    public static class Etiquetas
    {
        public enum TRADUCCION
        {
            TITULO = 600,
            CONECTAR = 601,
            DESCONECTAR = 602,
            ESTADO_SSID = 603,
            NUMERO_SERIE = 604,
            BUSCAR_SSID = 605,
            BUSCAR_DALBELIO = 606,
            DESCONECTADO = 607,
            SSID = 608,
            CONEXION = 609,
            CONECTADO = 610,
            CONECTADO_ETHERNET = 611,
            CONECTADO_SSID = 612,
            ESP_CONECTADO = 613
        }
    }
}
