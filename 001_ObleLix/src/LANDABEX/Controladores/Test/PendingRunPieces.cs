using LANDABEX.classes.IOChannel;
using ObleLix.Settings;
using Seltetec.CoreSettings;

// The pieces of the time test (issue 8) that the database page (ControladorDBManagement) names,
// in their smallest form so that page builds before that issue lands. Its own code replaces them:
// this file goes then.

namespace LANDABEX.classes.IOChannel
{
    public partial class Ensayo_extended
    {
        /// <summary>
        /// The encoder curve of a time test (issue 8).
        /// </summary>
        public float[] DatoEnc;
    }
}

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// A stored time test has no page to go to until the time test (issue 8) brings one: the
    /// test is made from its settings and not shown.
    /// </summary>
    public partial class ControladorExecuteTimeTest
    {
        internal dynamic form
        {
            get { return _form; }
        }

        public bool InitFromDBtest()
        {
            ensayo_ejecutado = new Ensayo_extended(Seltetec.Componentes.CYMEVIA700Core.Device.settings.testSettings);
            ensayo_ejecutado.TypeTest = 0;
            return false;
        }

        public bool ShowFromDBtest(TestSettings _testsettings, EncoderSettings _encoder)
        {
            ensayo_ejecutado = new Ensayo_extended(_testsettings);
            ensayo_ejecutado.TypeTest = 0;
            return false;
        }

        internal void ComprobarLineaDePretrigger(TestSettings _testsettings)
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
}
