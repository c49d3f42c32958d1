/*
 * Declares a settings base with an empty constructor and protected static file name, error text,
 * initialization flag and instance, visible to derived classes.
 */
using System.Xml.Serialization;


namespace CyreTo.Settings
{
    public class DeviceSettings
    {
        protected const string FILE = "Settings.xml";

        public DeviceSettings()
        {
        }

        protected static string sError = string.Empty;
        protected static bool Initialized = false;
        protected static DeviceSettings instance = null;
    }
}
