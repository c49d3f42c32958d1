using VBDataStruct;
using static VBDataStruct.HAD_CON_GEN;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// A test as the app keeps it. Model is the instrument model the test was made on (500, 600
    /// or 700); the test data itself comes with the test-run issues.
    /// </summary>
    public class Ensayo_extended
    {
        public ushort Model { get; set; }

        public Ensayos_Comprimidos Ensayo { get; set; }

        public SectorViewer SectorviewerOwner { get; set; }

        public Ensayo_extended(Ensayos_Comprimidos _ensayo)
        {
            Ensayo = _ensayo;
        }
    }
}
