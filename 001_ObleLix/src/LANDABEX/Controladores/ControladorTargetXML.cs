using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// Holds the firmware list the app ships (ID and version per microcontroller, the embedded
    /// targets.xml) and the version found for the connected instrument.
    /// </summary>
    class ControladorTargetXML
    {
        internal const string FILE = "LANDABEX.targets.xml";

        internal List<ID_FIRMWARE_VERSION> ListID_Firmware = new List<ID_FIRMWARE_VERSION>();
        internal double LocalVersionBPC { get; set; }

        /// <summary>
        /// Reads the list from the shipped file: one Target element per microcontroller.
        /// </summary>
        internal void Load()
        {
            ListID_Firmware.Clear();
            using (Stream s = typeof(ControladorTargetXML).Assembly.GetManifestResourceStream(FILE))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(s);
                foreach (XmlElement e in doc.GetElementsByTagName("Target"))
                    ListID_Firmware.Add(new ID_FIRMWARE_VERSION
                    {
                        ID = e.GetAttribute("ID"),
                        dVersion = double.Parse(e.GetAttribute("Version"), CultureInfo.InvariantCulture)
                    });
            }
        }
    }
}
