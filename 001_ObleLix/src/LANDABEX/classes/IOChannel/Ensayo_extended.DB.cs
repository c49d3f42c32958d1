using System.Threading.Tasks;
using ObleLix;
using ObleLix.Settings;
using Seltetec.CoreSettings;
using VBDataStruct;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// A stored test made into a test to show: its viewer built from the buffers it kept.
    /// </summary>
    public partial class Ensayo_extended
    {
        /// <summary>
        /// A test made on a CYMEVIA-500, whose coil currents use that model's gains.
        /// </summary>
        public bool IsCYMEVIA500Test
        {
            get { return Model == 500; }
        }

        /// <summary>
        /// A SectorViewer over the received buffers, with the calibration gains of the settings it
        /// was made with; time tests get their contact and coil-current data decoded.
        /// </summary>
        public Task<SectorViewer> GetdataFromTestReceived(TestSettings _settings, bool _isResistance)
        {
            SectorViewer sv = IsCYMEVIA500Test ? new SectorViewerCYMEVIA500() : new SectorViewer();
            if (IsCYMEVIA500Test)
                sv.SetValuesAsCYMEVIA500();
            sv.G_V_REF = _settings.CalibracionVRef;
            sv.GI_TRIP = _settings.CalibracionITrip;
            sv.GI_CLOSE = _settings.CalibracionIClose;
            sv.TagEnsayo = _settings;
            if (!_isResistance)
            {
                LeeOffsetsCorriente(_settings);
                sv.ProcesaDatosBinarios(TestResults[ReceivedBuffer.BUFFER_CONTACT_STATUS], _settings);
                sv.ProcesaDatosAnalogicos(TestResults[ReceivedBuffer.BUFFER_ICLOSE_ITRIP], _settings, false);
            }
            return Task.FromResult(sv);
        }
    }
}
