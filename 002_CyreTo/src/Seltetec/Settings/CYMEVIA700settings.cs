using CyreTo;
using CyreTo.Settings;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Seltetec.Settings
{
    /// <summary>
    /// Defines a settings class for LANDABEX device
    /// </summary>
    public class CYMEVIA700Settings : DeviceSettings
    {
        /// <summary>
        /// XmlSerializer skips private members, so this and userSettings are neither saved nor
        /// loaded.
        /// </summary>
        private TestSettings testSettings { get; set; }

        private UserSettings userSettings { get; set; }

        protected CYMEVIA700Settings() : base() { }

        /// <summary>
        /// The shared instance lives in DeviceSettings.instance. If it holds another DeviceSettings
        /// type, the as cast returns null.
        /// </summary>
        public static CYMEVIA700Settings Instance
        {
            get
            {
                if (DeviceSettings.instance == null)
                {
                    DeviceSettings.instance = new CYMEVIA700Settings();
                }
                return DeviceSettings.instance as CYMEVIA700Settings;
            }
        }

        /// <summary>
        /// Save settings into a .cfg file
        /// </summary>
        public static bool Save()
        {
            // Does nothing until DeviceSettings is initialized.
            if (!DeviceSettings.Initialized)
            {
                return false;
            }

            bool error = false;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CYMEVIA700Settings));

                // StreamWriter creates the file or overwrites an existing one.
                using (StreamWriter stream = new StreamWriter(Path.Combine(UtilPath.DevicePath, FILE)))
                {
                    serializer.Serialize(stream, DeviceSettings.instance);
                }
            }
            catch (Exception e)
            {
                error = true;
                // sError is kept for later reading and logged in finally only on failure.
                sError = "Error: " + e.Message;
            }
            finally
            {
                if (error) TraceLog.Write(TraceLog.Flag.ERROR, sError);
            }

            return !error;
        }


        /// <summary>
        /// Loads the settings from file
        /// </summary>
        /// <returns>true if succes</returns>
        public static bool Load()
        {
            if (!DeviceSettings.Initialized)
            {
                return false;
            }

            // Here error holds the success flag: it starts true and becomes false on any
            // exception, including a missing file.
            bool error = true;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CYMEVIA700Settings));

                using (StreamReader stream = new StreamReader(Path.Combine(UtilPath.DevicePath, FILE)))
                {
                    // Replaces the shared instance. References taken earlier from Instance still
                    // point to the old object.
                    DeviceSettings.instance = serializer.Deserialize(stream) as CYMEVIA700Settings;
                }
            }
            catch
            {
                error = false;
            }

            return error;
        }
    }

    /// <summary>
    /// Defines all settings related to the test
    /// </summary>

    public class TestSettings
    {

        /// <summary>
        /// Defines all possible triggers for a test
        /// </summary>
        public enum TRIGGER
        {
            /// <summary>
            /// XmlSerializer writes enum values by name, so renaming a member stops existing files
            /// from loading.
            /// </summary>
            MAIN_CONTACT,
            AUXILIAR_CONTACT,
            ANY_CONTACT,
            TIME
        }

        /// <summary>
        /// Defines all possible operations for the test
        /// </summary>
        public enum OPERATION
        {
            OPEN,        // Manobra O
            CLOSE,       // Manobra C
            OPEN_CLOSE,  // Manobra OC
            CLOSE_OPEN,  // Manobra CO
            OPEN_CLOSE_OPEN,   // Manobra OCO
            CLOSE_OPEN_CLOSE    // Manobra COC

        }

        /// <summary>
        /// Defines all possible record length
        /// </summary>
        public enum RECORD_LENGTH
        {
            TIME_200_MS,
            TIME_400_MS,
            TIME_800_MS,
            TIME_1600_MS,
            TIME_2000_MS
        }

        /// <summary>
        /// Defines all possible debounce times
        /// </summary>
        public enum DEBOUNCE
        {
            DEBOUNCE_0_MS,
            DEBOUNCE_05_MS,
            DEBOUNCE_1_MS,
            DEBOUNCE_2_MS
        }

        /// <summary>
        /// Defines the trigger of the test
        /// </summary>

        public TRIGGER Trigger { get; set; } = TRIGGER.ANY_CONTACT;

        /// <summary>
        /// Describes the maneouvres sequenece of the test
        /// </summary>
        public OPERATION Operation { get; set; } = OPERATION.CLOSE;

        /// <summary>
        /// Defines the debounce time of the test
        /// </summary>
        public DEBOUNCE Debounce { get; set; }


        public TestSettings()
        {

        }

        internal void Initialize()
        {
        }

    }
    public class UserSettings
    {
        /// <summary>
        /// Defaults to empty rather than null, because XmlSerializer omits null strings from the
        /// file.
        /// </summary>
        public string StationName { get; set; } = string.Empty;
        public string CircuitName { get; set; } = string.Empty;
        public string BreakerReference { get; set; } = string.Empty;
        public string BreakerModel { get; set; } = string.Empty;
        public string OperatorId { get; set; } = string.Empty;
    }
}
