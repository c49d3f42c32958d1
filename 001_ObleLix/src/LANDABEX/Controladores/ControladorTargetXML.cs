using System.Collections.Generic;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// Holds the firmware list the app ships (ID and version per microcontroller) and the version
    /// found for the connected instrument. The list file is loaded by the firmware-check issue;
    /// until then the list is empty and the check at boot finds nothing to warn about.
    /// </summary>
    class ControladorTargetXML
    {
        internal List<ID_FIRMWARE_VERSION> ListID_Firmware = new List<ID_FIRMWARE_VERSION>();
        internal double LocalVersionBPC { get; set; }
    }
}
