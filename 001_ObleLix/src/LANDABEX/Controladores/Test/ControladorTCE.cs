using System;
using System.Threading.Tasks;
using ObleLix.Forms.Dialogs;
using LANDABEX.Controles.Settings;
using LANDABEX.Forms.Configuracion;
using Seltetec;
using Seltetec.clases;
using Seltetec.Libreria;
using Xamarin.Forms;
using static LANDABEX.Targets.CONST;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The instrument's CYMEVIA-TCE: its stored tests and its settings (variables 44-50).
    /// CargarTCE reads the variables and then, with the count of stored tests (variable 50), the
    /// allocation table (function 1): one frame per test, received as ControladorRecepcionTestTCE
    /// does. The values read come through MessageHandler to setValue. A test page hands it the
    /// command answers (codes 22 and 25 failed, 26 ok) through setEvent.
    /// </summary>
    public class ControladorTCE : ControladorRecepcionTestTCE
    {
        const ushort PRIMERA_VARIABLE = (ushort)IDENTIFIERS.byteTCEEncode1;
        const ushort ULTIMA_VARIABLE = (ushort)IDENTIFIERS.byteTCETestSaved;

        internal TCESettingValues settingValues = new TCESettingValues();
        internal FormSettingTCE formSettingTCE;

        public ControladorTCE() : base()
        {
        }

        /// <summary>
        /// Asks for variables 44-50, waits for their answers (TIMEOUT ms, as for the list), then
        /// receives the list of the stored tests into settingValues.ListOfTEst.
        /// </summary>
        internal async Task<Error> CargarTCE()
        {
            Error error = new Error();
            try
            {
                lock (settingValues.Variables)
                    settingValues.Variables.Clear();
                for (ushort id = PRIMERA_VARIABLE; id <= ULTIMA_VARIABLE; id++)
                    Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.Get(id);

                int t1 = Environment.TickCount;
                while (NumVariables() < ULTIMA_VARIABLE - PRIMERA_VARIABLE + 1 && Environment.TickCount - t1 < TIMEOUT)
                    await Task.Delay(20);
                if (NumVariables() < ULTIMA_VARIABLE - PRIMERA_VARIABLE + 1)
                {
                    error.setErrorCode(clsConstantes.ERRORS_OR_STATUS_CODE.TIMEOUT_TCE);
                    return error;
                }

                settingValues.ListOfTEst.Clear();
                byte numTests = Convert.ToByte(settingValues.Variables[ULTIMA_VARIABLE]);
                if (numTests > 0)
                {
                    BufferData.Clear();
                    if (!await SendCmdToReceiveTest(numTests))
                    {
                        error.setErrorCode(clsConstantes.ERRORS_OR_STATUS_CODE.TIMEOUT_TCE);
                        return error;
                    }
                    for (int i = 0; i < numTests; i++)
                        settingValues.ListOfTEst.Add(TCESettingValues.CrearItem(BufferData[i]));
                }
            }
            catch (Exception e)
            {
                error.setError(e);
            }
            return error;
        }

        int NumVariables()
        {
            lock (settingValues.Variables)
                return settingValues.Variables.Count;
        }

        /// <summary>
        /// The answer to a read of one of the TCE variables.
        /// </summary>
        internal void setValue(CMDRecvFromIRQ _cmd)
        {
            object valor = _cmd.GetValue();
            if (_cmd.error.IsOk)
            {
                lock (settingValues.Variables)
                    settingValues.Variables[_cmd.variable_Id] = valor;
            }
        }

        /// <summary>
        /// A command answer of the instrument during a test: shown as a notice with its text.
        /// </summary>
        internal async void setEvent(byte _status)
        {
            await ToastDlg.Show(clsConstantes.ERRORS_OR_STATUS_CODE.GetError(_status));
        }

        /// <summary>
        /// Opens the TCE settings page (variables 44-49 as last read, beside the list of tests);
        /// its accept button writes them to the instrument. The page is pushed over the one that
        /// asks, so the grid of that page is not needed.
        /// </summary>
        internal Error ShowPOPSettings(Grid _parent)
        {
            Error error = new Error();
            try
            {
                formSettingTCE = new FormSettingTCE();
                formSettingTCE.setControl(new ctrlSettingTCE(settingValues));
                formSettingTCE.FirePushedAcceptButton += FormSettingTCE_FirePushedAcceptButton;
                formSettingTCE.FireFormClosed += () => { formSettingTCE = null; };
                _ = App.Instance.MDPage.ShowNoModal(formSettingTCE, false);
            }
            catch (Exception e)
            {
                error.setError(e);
            }
            return error;
        }

        /// <summary>
        /// Writes every setting whose text reads as a value of its type; the others keep their
        /// value and are named in a notice.
        /// </summary>
        private async void FormSettingTCE_FirePushedAcceptButton()
        {
            string rechazados = "";
            foreach (var par in formSettingTCE.settingTCE.Valores())
            {
                byte tipo = TCESettingValues.TipoVariable(par.Key);
                if (Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.WriteRam(par.Key, tipo, par.Value))
                {
                    lock (settingValues.Variables)
                        settingValues.Variables[par.Key] = par.Value;
                }
                else
                {
                    rechazados += " " + ctrlSettingTCE.Nombre(par.Key);
                }
            }
            if (rechazados.Length > 0)
                await ToastDlg.Show($"{LANDABEX.clases.Traduccion.translate.getError()}:{rechazados}");
        }
    }
}
