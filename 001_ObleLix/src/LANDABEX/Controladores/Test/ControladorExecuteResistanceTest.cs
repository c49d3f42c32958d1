/*
 * Runs a resistance test through a dedicated form. Init, InitFromDBtest and ShowFromDBtest each
 * build a new form, wire its buttons and closing events, and create the test record in
 * ensayo_ejecutado with TypeTest 1. Start clears old results and alarms, sends the start command
 * to the BPC700 target on a worker task and blocks the screen. Stop sends the stop command and
 * unblocks it. FunctionExecuteTest receives the result data, stamps the date, time and model, and
 * then queues FuncShowResults on the main thread. FuncShowResults decodes the data, fills the form
 * and releases the reception command and the screen lock in its finally block.
 */
using System;
using System.Threading.Tasks;

namespace LANDABEX.Controladores.Test
{
    public class ControladorExecuteResistanceTest : ControladorExecuteTestBase
    {
        const double INCR = 30;
        const double INCR_PIN = 50;
        const int TIME_DELAY = 25;
        const bool IS_THREAD_REFRESH = false;

        internal Forms.TestRun.FormResistanceTestRun form
        {
            get { return (Forms.TestRun.FormResistanceTestRun)_form; }
            set { _form = value; }
        }

        public ControladorExecuteResistanceTest() : base()
        {
            // TestID 1 is sent by the stop command and passed to the opened-test viewer; every
            // record created here also gets TypeTest 1.
            TestID = 1;
        }


        public async Task<bool> Init()
        {
            // Init replaces an existing form by disposing it, whereas InitFromDBtest and
            // ShowFromDBtest return false while a form is present.
            if (form != null)
            {
                DisposeForm();
            }

            form = new Forms.TestRun.FormResistanceTestRun();
            form.setTitle("RESISTANCE Test.");

            // setEvents subscribes to the buttons of the form just assigned, so it must run after
            // the form is created.
            setEvents();

            form.bStop.IsEnabled = false;


            ensayo_ejecutado = new classes.IOChannel.Ensayo_extended(Seltetec.Componentes.CYMEVIA700Core.Device.settings.testSettings);
            ensayo_ejecutado.Ensayo.NumFabricacion = Convert.ToDouble(Seltetec.Versiones_software.SerialNumber);
            ensayo_ejecutado.TypeTest = 1;

            // Saving stays disabled until FunctionExecuteTest has received data without error.
            SetIsReadyToSave(false);
            return true;
        }

        public bool InitFromDBtest()
        {

            // Returns false and changes nothing if a form already exists, so the caller must
            // dispose the current form first.
            if (form != null)
            {
                return false;
            }

            form = new Forms.TestRun.FormResistanceTestRun();
            form.setTitle("RESISTANCE Test.");

            setEvents();

            form.bStop.IsEnabled = false;

            // Unlike Init, no manufacturing number is set here, and Form_Appearing is hooked so
            // the stored results fill the form when it first appears.
            ensayo_ejecutado = new classes.IOChannel.Ensayo_extended(Seltetec.Componentes.CYMEVIA700Core.Device.settings.testSettings);


            ensayo_ejecutado.TypeTest = 1;
            form.Appearing += Form_Appearing;

            return true;
        }

        protected void setEvents()
        {
            form.FireEventClosingPage += Form_FireEventClosingPage;
            form.FireFormClosed += Form_FireFormClosed;

            form.bStart.Clicked += BStart_Clicked;
            form.bStop.Clicked += BStop_Clicked;
            form.bSave.Clicked += BSave_clicked;


            form.bShowForm.Clicked += BShowForm_Clicked;
        }

        private void Form_FireFormClosed()
        {
            // Closing disposes the form and clears alarms.
            DisposeForm();
            ObleLix.MVC.controladorAlarm.Clear();
        }

        /// <summary>
        /// The refresh-at-load flag is used once, at the first appearance: a test from the
        /// database shows the results it was stored with.
        /// </summary>
        private void Form_Appearing(object sender, EventArgs e)
        {
            if (form.IsRefreshPlotEnabledAtLoading)
            {
                form.dataTest.setValuesForResistance(ensayo_ejecutado);
                form.IsRefreshPlotEnabledAtLoading = false;
            }
        }

        private async void BShowForm_Clicked(object sender, EventArgs e)
        {
            await ObleLix.Forms.Dialogs.ToastDlg.ShowLoading();
            // Hands the current record and TestID to the opened-test controller while a loading
            // toast covers the wait.
            ObleLix.MVC.controladorOpentest.ShowTestReceived(ensayo_ejecutado, TestID);
            ObleLix.Forms.Dialogs.ToastDlg.Hide();
        }

        async void Btools_Clicked(object sender, EventArgs e)
        {
            await ObleLix.Forms.Dialogs.ToastDlg.ShowLoading();

            ObleLix.MVC.controladorSettings.Init();
            ObleLix.MVC.controladorSettings.Show();
            ObleLix.Forms.Dialogs.ToastDlg.Hide();
        }

        async void BStop_Clicked(object sender, EventArgs e)
        {
            // The device call runs on a worker task so the UI thread is not held; the run is
            // marked stopped and the screen unblocked only after the call returns.
            await Task.Run(() =>
            {
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.
                    SendStopFunction(TestID);


            });

            Started = false;
            BlockScreen(Started);
        }



        async void BStart_Clicked(object sender, EventArgs e)
        {
            ObleLix.MVC.controladorAlarm.Clear();

            // The start command carries the id from GetTestId(), while the stop command uses
            // TestID.
            byte IdOfTest = GetTestId();
            form.HeaderIndicator.testStatus.ClearLogStatus();

            // Results from an earlier run are cleared from both the record and the form before the
            // new start is sent, so old and new data are not mixed.
            ensayo_ejecutado.TestResults.Clear();
            form.dataTest.clearData();

            SetIsReadyToSave(false);
            await Task.Run(() =>
            {

                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Targets.BPC700.
                    SendStartFunction(IdOfTest);


            });

            Started = true;
            BlockScreen(Started);
        }





        /// <summary>
        /// Maps the form's stopTestByCodeReceived result onto an Error. True resets it, false sets
        /// code -1, and the method returns that Error's IsOk.
        /// </summary>
        private bool FunctionStopTest()
        {

            ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);

            Seltetec.clases.Error errors = new Seltetec.clases.Error();
            bool ok = form.stopTestByCodeReceived();
            if (ok)
            {
                errors.Reset();
            }
            else
            {
                errors.setErrorCode(-1);
            }
           return errors.IsOk;
        }

        protected async override Task<bool> FunctionExecuteTest()
        {
            // The reception opened by startCMD is closed in the finally block of FuncShowResults,
            // not here.
            ObleLix.Forms.MessageShow.MsgBox.MessageShow(LANDABEX.clases.Traduccion.translate.get(52)+"...", true);

            ObleLix.MVC.controladorRecepcionTest.startCMD();
            Seltetec.clases.Error errors = await ObleLix.MVC.controladorRecepcionTest.ReceiveData(ensayo_ejecutado.TestResults, 3, true);
            ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);

            if (errors.HasError)
            {
                // On a reception error only an alert is queued on the main thread; saving stays
                // disabled and nothing is decoded.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(LANDABEX.clases.Traduccion.translate.getError(), LANDABEX.clases.Traduccion.translate.get(53)+"!", LANDABEX.clases.Traduccion.translate.getClose());
                }));
            }
            else
            {
                SetIsReadyToSave(true);
                // Date and time use the current culture's short formats.
                ensayo_ejecutado.Ensayo.Fecha = DateTime.Now.ToShortDateString();
                ensayo_ejecutado.Ensayo.Hora = DateTime.Now.ToShortTimeString();
                // Made on the connected instrument: its model byte (7, 6) as the test's model (700, 600).
                ensayo_ejecutado.Model = (ushort)((int)Seltetec.Versiones_hardware.Model_device * 100);
                // funcTimer returns at once and decoding happens later on the main thread, so this
                // method's result reflects only the reception.
                funcTimer(errors);
            }
            return errors.IsOk;

        }


        /// <summary>
        /// Moves the display step off the caller: a worker task posts FuncShowResults to the main
        /// thread.
        /// </summary>
        async void funcTimer(Seltetec.clases.Error errors)
        {
            await Task.Run(() =>
            {
                Task.Delay(100);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(() =>
                {
                    FuncShowResults(errors);
                }));
            });
        }

        /// <summary>
        /// A null result list or a failed decode sets code -1 and queues an alert. The finally
        /// block then stops the reception, clears Started and the screen lock, and hides the
        /// message. It shows the success toast only when no error was recorded.
        /// </summary>
        protected async Task<bool> FuncShowResults(Seltetec.clases.Error errors)
        {

            try
            {
                if (ensayo_ejecutado.TestResults != null)
                {
                    ObleLix.Forms.MessageShow.MsgBox.MessageShow(LANDABEX.clases.Traduccion.translate.get(54) + "...", true);
                    // A false result from GetDatosVariables counts as a decode failure.
                    bool ok = ensayo_ejecutado.GetDatosVariables(Seltetec.Componentes.CYMEVIA700Core.Device.settings.testSettings);

                    if (!ok)
                    {
                        errors.setErrorCode(-1);
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                        {
                            ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(LANDABEX.clases.Traduccion.translate.getError(),
                                                      LANDABEX.clases.Traduccion.translate.get(50)+".", LANDABEX.clases.Traduccion.translate.getClose());
                        }));

                    }
                    else
                    {
                        form.dataTest.setValuesForResistance(ensayo_ejecutado);
                    }
                }
                else
                {
                    errors.setErrorCode(-1);
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                    {
                        ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(LANDABEX.clases.Traduccion.translate.getError(),
                                                   LANDABEX.clases.Traduccion.translate.get(55) +".", LANDABEX.clases.Traduccion.translate.getClose());
                    }));
                }
            }
            catch (Exception ex)
            {
                // Recording the exception in errors makes the finally block skip the success
                // toast.
                errors.setError(ex);

                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(LANDABEX.clases.Traduccion.translate.getError(),
                                               ex.Message, LANDABEX.clases.Traduccion.translate.getClose());
            }

            finally
            {
                ObleLix.MVC.controladorRecepcionTest.stopCMD();
                Started = false;
                BlockScreen(Started);

                ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
                if (!errors.HasError)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                    {

                        await ObleLix.Forms.Dialogs.ToastDlg.Show(LANDABEX.clases.Traduccion.translate.get(56)+"!");
                    }));
                }

            }
            // Returns true only when no path recorded an error.
            return !errors.HasError;


        }


        public bool ShowFromDBtest(ObleLix.Settings.TestSettings _testsettings)
        {
            if (form != null)
            {
                return false;
            }

            form = new Forms.TestRun.FormResistanceTestRun();
            form.setTitle("RESISTANCE Test.");

            setEvents();

            form.bStop.IsEnabled = false;

            // Unlike InitFromDBtest, the record is built from the caller's settings instead of the
            // device's current settings.
            ensayo_ejecutado = new classes.IOChannel.Ensayo_extended(_testsettings);
            ensayo_ejecutado.TypeTest = 1;
            form.Appearing += Form_Appearing;

            return true;
        }
    }
}
