namespace Seltetec
{
    /// <summary>
    /// Firmware of the Wi-Fi module (WINC1500) as reported by the device (IRQ 0x3A).
    /// </summary>
    public static class VersionFirmwareWinc1500
    {
        internal static string Version = string.Empty;

        /// <summary>
        /// Bytes 1..3 of the frame are major, minor and patch.
        /// </summary>
        public static void setFirmware(ref byte[] datos, byte _major)
        {
            Version = string.Format("{0}.{1}.{2}", _major, datos[2], datos[3]);
        }
    }
}
