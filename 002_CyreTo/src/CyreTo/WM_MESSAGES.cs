namespace CyreTo
{
    /// <summary>
    /// Message IDs raised through WinMSG, numbered from 1024 upward.
    /// </summary>
    public class WM_MESSAGES
    {
        public const int WM_PERCENT_PROGRESS = 1024;
        public const int WM_NFE_ANSWER = 1025;       // mentor to app
        public const int WM_MESSAGE_RECEIVED = 1026; // mentor to app
        public const int WM_READ_DATA_RECEIVED = 1027; // mentor to app
        public const int WM_ASW_CONTACT_STATUS = 1028; // mentor to app
        public const int WM_BATTERY_INFO_RECEIVED = 1029; // mentor to app
        public const int WM_FIRMWARE_VERSION_RECEIVED = 1030; // mentor to app Versión Firmware
        public const int WM_MICROCONTROLLER_INFO__RECEIVED = 1031; // Versión Hardware
        
        internal static byte Target;

        /// <summary>
        /// Returns an IRQData already marked Available.
        /// </summary>
        public static IRQData GetNewIRQData()
        {
            IRQData irq = new IRQData();
            irq.activar();
            return irq;
        }
    }
}
