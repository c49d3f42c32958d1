using LANDABEX.Targets;
using Seltetec.Targets;

namespace Seltetec.Componentes
{
    /// <summary>
    /// Entry point to the one device object; CYMEVIADevice and Device are the same object.
    /// </summary>
    public static class CYMEVIA700Core
    {
        public static CYMEVIA700Device CYMEVIADevice { get; } = new CYMEVIA700Device();

        public static CYMEVIA700Device Device { get { return CYMEVIADevice; } }

        public static libreria_BPC Mainbus { get { return CYMEVIADevice.Targets.Mainbus; } }

        public static BPC_commands BPC700 { get { return CYMEVIADevice.Targets.BPC700; } }
    }
}
