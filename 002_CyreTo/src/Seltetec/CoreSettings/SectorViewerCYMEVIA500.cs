/*
 * Sector viewer variant whose constructor replaces the base trip and close gains with 0.04092.
 */
using VBDataStruct;

namespace Seltetec.CoreSettings
{
 public  class SectorViewerCYMEVIA500: SectorViewer
    {
        public SectorViewerCYMEVIA500() : base()
        {
            GAIN_TRIP = 0.04092;
            GAIN_CLOSE = 0.04092;
        }
    }
}
