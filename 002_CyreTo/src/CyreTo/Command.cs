namespace CyreTo
{
    /// <summary>
    /// IOControl codes of the USB file manager sent through LibDevice.SELLEZO_SendIOControl
    /// (same values as the app's CTES_Communication).
    /// </summary>
    public static class Command
    {
        /// <summary>
        /// Asks for the next piece of the content being sent (SEND_CONTENT_FILE).
        /// </summary>
        public const int USBFILEMANAGER_PUSHMESSAGE = 12;
        public const int USBFILEMANAGER_CHECK_USB = 22;
        public const int USBFILEMANAGER_GET_CWD = 23;
    }
}
