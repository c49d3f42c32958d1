using System.Collections.Generic;
using System.Threading.Tasks;
using LANDABEX.classes.IOChannel;
using ObleLix;
using ObleLix.Settings;
using Seltetec.CoreSettings;
using VBDataStruct;

// The pieces of the test runs (issues 6 and 8) and of the test files (issue 11) that the database
// page (ControladorDBManagement, FormLoadedtestList) names, in their smallest form so that page
// builds before those issues land. Each issue's own code replaces them: this file goes then.

namespace LANDABEX.classes.IOChannel
{
    public partial class Ensayo_extended
    {
        public HAD_CON_GEN.Ensayos_Comprimidos Ensayo;
        public byte TypeTest { get; set; }
        public ReceivedBuffer TestResults = new ReceivedBuffer();
        public SectorViewer SectorviewerOwner { get; set; }
        public float[] DatoEnc;

        public bool IsCYMEVIA500Test
        {
            get { return Model == 500; }
        }

        public Ensayo_extended(HAD_CON_GEN.Ensayos_Comprimidos _ensayo)
        {
            Ensayo = _ensayo;
        }

        /// <summary>
        /// A SectorViewer over the received buffers, with the settings' calibration gains; time
        /// tests get their contact and coil-current data decoded.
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
                sv.ProcesaDatosBinarios(TestResults[ReceivedBuffer.BUFFER_CONTACT_STATUS], _settings);
                sv.ProcesaDatosAnalogicos(TestResults[ReceivedBuffer.BUFFER_ICLOSE_ITRIP], _settings, false);
            }
            return Task.FromResult(sv);
        }
    }
}

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The run controllers of the two tests: time (issue 8) and resistance (issue 6).
    /// </summary>
    public class ControladorExecuteTest
    {
        internal dynamic time;
        internal dynamic resistencia;

        public bool IsTimeTest(byte _typeTest)
        {
            return LANDABEX.Targets.CONST.ID_TEST.IsTestWithTime(_typeTest);
        }

        public void setTimeTest()
        {
        }

        public void setResistanceTest()
        {
        }
    }

    /// <summary>
    /// Encoder curves of a time test (issue 8): none until then.
    /// </summary>
    public class ControladorEncoderReceived
    {
        public ControladorEncoderReceived() { }
        public ControladorEncoderReceived(TestSettings _settings, EncoderSettings _encoder) { }
        public bool GetData(Ensayo_extended _ensayo) { return false; }
        public bool GetData(Ensayo_extended _ensayo, TestSettings _settings) { return false; }
        public bool GetDataForVoltageMeasure(Ensayo_extended _ensayo) { return false; }
        public bool GetDataForVoltageMeasure(Ensayo_extended _ensayo, TestSettings _settings, EncoderSettings _encoder) { return false; }
        public bool GetDataForCurrentMeasure(Ensayo_extended _ensayo) { return false; }
        public bool GetDataForCurrentMeasure(Ensayo_extended _ensayo, TestSettings _settings, EncoderSettings _encoder) { return false; }
    }

    /// <summary>
    /// A legacy test file's tests (issue 11).
    /// </summary>
    public class ControladorTest
    {
        internal dynamic iochannel;
        internal List<Ensayo_extended> ListaEnsayos = new List<Ensayo_extended>();
    }
}

namespace ScreenDetectDALBELIO.Alsaria_filemanager
{
    /// <summary>
    /// The file picker below SDK 33 (issue 11, with 004): shows nothing until then.
    /// </summary>
    public class FileManager2
    {
        public delegate void EventSelected(string _fileoDir);
        public event EventSelected FireEventSelected;

        public void Show(string parent_root, bool asDirs, string HeaderTitle)
        {
        }
    }
}
