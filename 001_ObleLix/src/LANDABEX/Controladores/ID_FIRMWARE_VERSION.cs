namespace LANDABEX.Controladores
{
    /// <summary>
    /// One entry of the firmware list: the microcontroller ID it applies to and the firmware
    /// version shipped for it.
    /// </summary>
    public class ID_FIRMWARE_VERSION
    {
        public string ID { get; set; }
        public double dVersion { get; set; }
    }
}
