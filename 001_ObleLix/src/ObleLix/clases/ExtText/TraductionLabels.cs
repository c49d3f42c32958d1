/*
 * Groups numeric text ids in a nested enum whose values start at 620 and run consecutively.
 */
namespace ObleLix.clases.ExtText
{
    /// <summary>
    /// Text numbers of the connection screen messages, read with ControladorTraduccion.get.
    /// </summary>
    public class TraductionLabels
    {
        public enum Main
        {
            /// <summary>
            /// Each later member takes the next number, so MENTOR_ERROR_TITLE is 621 and
            /// WARNING_NO_WIFI_ENABLED is 636; inserting a member shifts every id after it.
            /// </summary>
            TCP_TEXT = 620,
            MENTOR_ERROR_TITLE,
            MENTOR_ERROR_BTN,
            MENTOR_WARNING_TITLE,
            MENTOR_WARNING_BTN,
            CONNECTION_NO_ESTABLISH_SETTING_TCP,
            WIFI_NET_WARNING_INFO,
            PERFORMING_SEARCH_DEVICE,
            NO_DEVICE_DETECTED,
            DEVICE_CONECTION_LOST,
            CONNECTING,
            WARNING_BUILDIN_DEVICE,
            MSG_FOUND_DETECTED,
            MESSAGE_BTN_YES,
            MESSAGE_BTN_NO,
            WIFI_NET_NO_CONNECTION_ANY,
            WARNING_NO_WIFI_ENABLED
        }
    }
}
