/*
 * Bundles three target helpers, the main bus library, the BPC command set and the I/O control,
 * each created once by the constructor.
 */
using CoreNETStandard.Targets;

namespace Seltetec.Targets
{
    public class CYMEVIATargets
    {
        public libreria_BPC Mainbus;
        public LANDABEX.Targets.BPC_commands BPC700;
        public DeviceIOControl IOControl;


        public CYMEVIATargets()
        {
            Mainbus = new libreria_BPC();            
            IOControl = new DeviceIOControl();
            BPC700 = new LANDABEX.Targets.BPC_commands();
        }

    }
}
