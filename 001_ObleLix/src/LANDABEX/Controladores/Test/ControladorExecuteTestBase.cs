/*
 * Runs the shared part of a test-run screen. It shows the form, turns device reporting on and off,
 * saves the executed test to the open database, and shows its results in a floating panel.
 * setMessageValue handles status bytes from the device. Depending on the code it runs the
 * subclass's FunctionExecuteTest, stops the test, unblocks the screen or ends a pending
 * StartForTimeout wait through the shared breakTimeout flag. DisposeForm releases the form and
 * test references when the form closes.
 */
using System;
using System.Threading.Tasks;

using ObleLix.clases;
using LANDABEX.Forms.TestRun;

using Xamarin.Forms;
using Seltetec.Libreria;
using static Seltetec.Componentes.CYMEVIA700Core;
using LANDABEX.Controladores.DB;
using static ObleLix.MVC;
using LANDABEX.Forms.OpenClose;
using Seltetec.clases;
using static Seltetec.clsConstantes;
using ObleLix;
using IOChannel = LANDABEX.classes.IOChannel;
using LANDABEX.Targets;
using ObleLix.Forms.MessageShow;
using static LANDABEX.Forms.ModalPageSave;

namespace LANDABEX.Controladores.Test
{
    public class ControladorExecuteTestBase
    {
        protected FormTestRunBase _form;

        /// <summary>
        /// The executed test that both save paths and the results panel read; DisposeForm clears
        /// it.
        /// </summary>
        internal IOChannel.Ensayo_extended ensayo_ejecutado;
        /// <summary>
        /// Left at 0 by the constructor; GetTestId returns it and IsTestWithTime is decided from
        /// it.
        /// </summary>
        internal byte TestID;
        
        const double INCR = 30.0;
        const double INCR_PIN = 50.0;
        const int TIME_DELAY = 25;

        const bool IS_THREAD_REFRESH = false;

        /// <summary>
        /// Set by setMessageValue when a done or finished code arrives, so a StartForTimeout poll
        /// running at the same time stops early and returns true.
        /// </summary>
        protected bool breakTimeout;

        internal bool Started { get; set; }

        internal bool IsReadyToSave { get; set; }

        internal byte GetTestId() => TestID;

        /// <summary>
        /// Keeps the Save button's enabled state and IsReadyToSave the same, so callers should
        /// change either one only through this method.
        /// </summary>
        internal void SetIsReadyToSave(bool _enabled)
        {
            _form.bSave.IsEnabled = _enabled;
            IsReadyToSave = _enabled;
        }

        public ControladorExecuteTestBase()
        {
            TestID = 0;
        }

        /// <summary>
        /// Clears the result list before dropping the test reference, resets Started and hides the
        /// alarm icon that Show made visible.
        /// </summary>
        internal void DisposeForm()
        {
            try
            {
                if (ensayo_ejecutado != null && ensayo_ejecutado.TestResults != null)
                    ensayo_ejecutado.TestResults.Clear();

                ensayo_ejecutado = null;
                _form = null;
                Started = false;
                
                App.Instance.MDPage.setAlarmIconVisible(false);
            }
            catch (System.Exception ex)
            {
                string test = ex.Message;
            }
        }

        /// <summary>
        /// Undoes what was enabled while the page was open: contact status and measure reporting
        /// are switched off, then the AC/DC input measure is reset and the stored analog range is
        /// sent again to the device.
        /// </summary>
        protected void Form_FireEventClosingPage()
        {
            BPC700.SendEnabledContactStatus(0);
            BPC700.SendEnabledMeasures(0);

            CYMEVIADevice.settings.hardwareStatus.Reset_input_ACDC_Measure();

            CYMEVIADevice.Targets.BPC700.SendConfiguracionRangeInput(CYMEVIADevice.settings.hardwareStatus.AnalogInputRange);

        }

        void Form_FireFormClosed()
        {
            
            // DisposeForm runs first, and then the alarm list is cleared.
            DisposeForm();
            controladorAlarm.Clear();

        }

        async protected virtual void BSave_clicked(object sender, EventArgs e)
        {
            bool result = true;

            // With no database selected the user is asked to open one, and FuncionSave is
            // registered as the callback that runs once a database has been opened; on Cancel
            // nothing is saved.
            if (!ObleLix.MVC.controladorDB.IsSelected)
            {
                result = await Application.Current.MainPage.DisplayAlert(
                    StatusLANDABEX.DEVICE_NAME,
                    "There is no Database open.\r\nDo you wish to open one?",
                    LANDABEX.clases.Traduccion.translate.getYes(),
                    LANDABEX.clases.Traduccion.translate.getCancel());

                if (result)
                {
                    controladorDBManagement.FireEvent = true;
                    controladorDBManagement.FireEventIsOpen = FuncionSave;
                    controladorDBManagement.OpenDIalogForDB();
                }
            }
            else
            {
                FuncionSave();
            }
            
        }

        protected async void FuncionSave()
        {
            // Unregisters the callback first, so a later database open does not start another
            // save.
            controladorDBManagement.FireEvent = false;
            controladorDBManagement.FireEventIsOpen = null;

            if (ObleLix.MVC.controladorDB.IsSelected)
            {
                IOChannel.Ensayo_extended _ensayo = ensayo_ejecutado;

                MsgBox.MessageShow("Saving...", true);

                // The save is awaited while the "Saving..." message is shown, and the message is
                // hidden before the success toast or the error text appears.
                var error = await ObleLix.MVC.controladorDB.SaveTest_V2_async(_ensayo, true);

                MsgBox.MessageShow(false);

                if (error.IsOk)
                {
                    await ObleLix.Forms.Dialogs.ToastDlg.Show("Test saved!.", false);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(
                        StatusLANDABEX.DEVICE_NAME,
                        error.getError(),
                        LANDABEX.clases.Traduccion.translate.getYes());
                }
            }
        }
        /// <summary>
        /// Saves the same test without any message, waiting synchronously on the async save, and
        /// returns false when no database is selected.
        /// </summary>
        internal bool FuncionSaveExternal()
        {
            controladorDBManagement.FireEvent = false;
            controladorDBManagement.FireEventIsOpen = null;

            if (controladorDB.IsSelected)
            {
                IOChannel.Ensayo_extended _ensayo = ensayo_ejecutado;

                var error = ObleLix.MVC.controladorDB.SaveTest_V2_async(_ensayo, false).Result;

                return error.IsOk;

            }
            return false;
        }

        protected async void BShowDataResults_Clicked(object sender, EventArgs e)
        {
            // The panel opens only when the test has a SectorviewerOwner; otherwise an error alert
            // is shown.
            if (ensayo_ejecutado.SectorviewerOwner != null)
            {
                try
                {
                    Controles.TestRun.ctrlTestDataResults control = new Controles.TestRun.ctrlTestDataResults();

                    control.setValues(ensayo_ejecutado);

                    CustomControls.CustomForms.FloatingPanel FloatP = new CustomControls.CustomForms.FloatingPanel(null, _form.GridParent, control);
                    FloatP.setHeaderText(LANDABEX.clases.Traduccion.translate.get(49) + ":", 18);
                    FloatP.SetBackColorAlfa(0.3);
                    FloatP.setHeaderColor(Color.DarkCyan);
                    FloatP.setHeaderTextColor(Color.White);
                    FloatP.setFooterColor(Color.WhiteSmoke);
                    FloatP.setFooterTextColor(Color.Black);
                    FloatP.setModeCLose();
                    FloatP.Show();
                }
                catch (Exception ex)
                {
                    var error = new Error().GetError(ex);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(
                    LANDABEX.clases.Traduccion.translate.getError(),
                    LANDABEX.clases.Traduccion.translate.get(48) + "!",
                    LANDABEX.clases.Traduccion.translate.getClose());
            }
        }

        internal async void Show()
        {
            // Enables contact status reporting, the reverse of what Form_FireEventClosingPage does
            // when the page closes.
            BPC700.SendEnabledContactStatus(1);
            await App.Instance.MDPage.ShowNoModal(_form, false);
            App.Instance.MDPage.setAlarmIconVisible(true);
        }

        internal void setNFEValue(CMDRecvFromIRQ cmdIRQ)
        {
        }

        async internal void setMessageValue(CMDRecvFromIRQ cmdIRQ)
        {
            if (cmdIRQ == null) return;
            if (cmdIRQ.dataRecv == null) return;

            // For example, with dataRecv[13] = 0x23 the low nibble gives 3, so status bytes are
            // read from indexes 1, 2 and 3.
            byte numMSGs = (byte)(cmdIRQ.dataRecv[13] & 0x0F); //número de objetos

            for (int i = 0; i < numMSGs; i++)
            {
                byte status_ = cmdIRQ.dataRecv[1 + i];

                string text = ERRORS_OR_STATUS_CODE.GetError(status_);

                // Each code is logged in the alarm list and also shown in the form header when a
                // form is still attached.
                controladorAlarm.Add(status_, text);

                if (_form != null)
                {
                    _form.HeaderIndicator.testStatus.SetLogText(status_, text);
                }

                // The test-done check is made first, and the else-if chain means each status byte
                // is handled by only one branch.
                if (ERRORS_OR_STATUS_CODE.IsTestDoneCode(status_))
                {
                    breakTimeout = true;

                    // FunctionExecuteTest runs only when Started is true. Its base version returns
                    // true, so subclasses supply the real work.
                    if (Started) //here test initialized, and it's Ok
                    {
                        await FunctionExecuteTest();

                        _form.HeaderIndicator.testStatus.ClearLogStatus();

                        _form.HeaderIndicator.testStatus.setIndicator((byte)IndicatorHeaderControl.IndTestStatus.none);
                    }

                }
                else if (ERRORS_OR_STATUS_CODE.IsTestFinishedCode(status_))
                {
                    breakTimeout = true;

                    MsgBox.MessageShow(false);

                    // Started is set to false before BlockScreen, because BlockScreen passes
                    // Started on to the open/close controller.
                    Started = false;
                    BlockScreen(Started);
                }
                else if (ERRORS_OR_STATUS_CODE.IsEndFunctionCode(status_))
                {
                    try
                    {
                        _form.HeaderIndicator.testStatus.setIndicator((byte)IndicatorHeaderControl.IndTestStatus.none);
                    }
                    catch (Exception ex)
                    {
                        string test = ex.Message;
                    }
                }
                else if (ERRORS_OR_STATUS_CODE.IsTestInProgessCode(status_)) //para evitar el refresco continuo, sirve también para cuando el equipo ya inició un ensayo pero aún no ha finalizado.
                {
                    MsgBox.MessageShow($"{LANDABEX.clases.Traduccion.translate.get(51)}...", true);

                    // Waits up to 10 s for a done or finished code. If the wait times out, the
                    // message is hidden and the screen is unblocked.
                    var estado = await StartForTimeout(10000);
                    if (!estado)
                    {
                        MsgBox.MessageShow(false);
                        BlockScreen(false);
                    }
                }
                else if (ERRORS_OR_STATUS_CODE.IsStopFunctionOrErrorCode(status_))
                {
                    FunctionStopTest();
                }
                else if (ERRORS_OR_STATUS_CODE.IsCMDError(status_))
                {
                    // Both command-error and command-ok codes are forwarded to the same controller
                    // event.
                    controladorTCE.setEvent(status_);
                }
                else if (ERRORS_OR_STATUS_CODE.IsCMDOk(status_))
                {
                    controladorTCE.setEvent(status_);
                }
            }
        }

        /// <summary>
        /// Returns true when breakTimeout was set during the wait and false when the timeout
        /// expired. Because the flag is reset on entry, a value set before the call has no effect.
        /// </summary>
        async protected Task<bool> StartForTimeout(uint timeout_)
        {
            breakTimeout = false;

            await Task.Run(async () =>
            {
                int t1 = Environment.TickCount;
                int t2 = 0;

                // Checks every 200 ms. With 10000 ms this is about 50 checks before the elapsed
                // TickCount difference reaches the limit.
                while (true)
                {
                    if (breakTimeout)
                        break;

                    if (t2 >= timeout_)
                        break;

                    await Task.Delay(200);

                    t2 = Environment.TickCount - t1;
                }
            });

            return breakTimeout;
        }



        /// <summary>
        /// Hides any message and asks the form to stop. The result is IsOk after Reset when the
        /// form stopped and error code -1 when it did not.
        /// </summary>
        protected bool FunctionStopTest()
        {
            MsgBox.MessageShow(false);

            Seltetec.clases.Error result = new Seltetec.clases.Error();

            bool _stopFormTest = _form.stopTestByCodeReceived();
            if (_stopFormTest)
            {
                result.Reset();
            }
            else
            {
                result.setErrorCode(-1);
            }

            return result.IsOk;
        }

        protected bool IsTestWithTime => LANDABEX.Targets.CONST.ID_TEST.IsTestWithTime(GetTestId());

        /// <summary>
        /// Hook that runs when a test-done code arrives while Started is true.
        /// </summary>
        protected virtual async Task<bool> FunctionExecuteTest()
        {
            return true;
        }

        protected void BlockScreen(bool _started)
        {
            // The form gets the argument, while the open/close controller gets the current Started
            // value.
            _form.BlockScreen(_started);
            controladorOpenCLoseTest.BlockScreen(Started);           
        }
    }
}
