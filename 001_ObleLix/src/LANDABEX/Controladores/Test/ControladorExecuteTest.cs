using LANDABEX.Forms.TestRun;
using Seltetec.Libreria;
using static Seltetec.Componentes.CYMEVIA700Core;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The two test runs, each made on first use, and the one whose page is open: the instrument's
    /// status messages and contact states go to that one.
    /// </summary>
    public class ControladorExecuteTest
    {
        internal ControladorExecuteTimeTest time;
        internal ControladorExecuteResistanceTest resistencia;

        internal bool IsTimeTest(byte typeTest)
        {
            return LANDABEX.Targets.CONST.ID_TEST.IsTestWithTime(typeTest);
        }

        internal void setTimeTest()
        {
            if (time == null)
                time = new ControladorExecuteTimeTest();
        }

        internal void setResistanceTest()
        {
            if (resistencia == null)
                resistencia = new ControladorExecuteResistanceTest();
        }

        /// <summary>
        /// Null when no test page is open (a run's form is dropped when its page closes).
        /// </summary>
        internal ControladorExecuteTestBase TestOnScreen
        {
            get
            {
                if (resistencia != null && resistencia.form != null)
                    return resistencia;
                if (time != null && time.form != null)
                    return time;
                return null;
            }
        }

        FormTestRunBase FormOnScreen
        {
            get
            {
                if (resistencia != null && resistencia.form != null)
                    return resistencia.form;
                if (time != null && time.form != null)
                    return time.form;
                return null;
            }
        }

        internal void setMessageValue(CMDRecvFromIRQ cmdIRQ)
        {
            TestOnScreen?.setMessageValue(cmdIRQ);
        }

        /// <summary>
        /// The contact states the instrument streams while a test page is open.
        /// </summary>
        internal void setContactStatus()
        {
            FormOnScreen?.HeaderIndicator?.setContactStatus(CYMEVIADevice.settings.hardwareStatus);
        }
    }
}
