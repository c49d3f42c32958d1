using System;
using System.Threading.Tasks;
using ObleLix.Settings;
using Seltetec.CoreSettings;
using VBDataStruct;
using LANDABEX.Forms.TestRun;
using LANDABEX.classes.IOChannel;
using static Seltetec.Componentes.CYMEVIA700Core;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// Runs a time test (test id 0): start and stop go to the instrument; when it reports the test
    /// done, buffers 0-4 come over the data pipe and are decoded (contacts and coil currents by the
    /// SectorViewer, the analog input by ControladorEncoderReceived) into the three plots and the
    /// results panel. It also shows a stored time test (InitFromDBtest, ShowFromDBtest).
    /// </summary>
    public class ControladorExecuteTimeTest : ControladorExecuteTestBase
    {
        // Buffers of a time test: contacts, analog input high and low range, coil currents, result
        // variables.
        const int NUM_BUFFERS = 5;

        internal FormTimeTestRun form
        {
            get { return (FormTimeTestRun)_form; }
            set { _form = value; }
        }

        public ControladorExecuteTimeTest() : base()
        {
            TestID = 0;
        }

        /// <summary>
        /// Always replaces an open form.
        /// </summary>
        public async Task<bool> Init()
        {
            if (form != null)
            {
                DisposeForm();
            }

            CreaForm();
            form.InitializePlots();

            ensayo_ejecutado = new Ensayo_extended(Device.settings.testSettings);
            ensayo_ejecutado.Ensayo.NumFabricacion = Convert.ToDouble(Seltetec.Versiones_software.SerialNumber);
            ensayo_ejecutado.TypeTest = 0;

            // Saving stays disabled until a run delivers data.
            SetIsReadyToSave(false);
            return true;
        }

        /// <summary>
        /// A stored test loaded to run again: the instrument's settings. False while a form is open.
        /// </summary>
        public bool InitFromDBtest()
        {
            if (form != null)
            {
                return false;
            }

            CreaForm();
            form.InitializePlots();

            ensayo_ejecutado = new Ensayo_extended(Device.settings.testSettings);
            ensayo_ejecutado.TypeTest = 0;
            return true;
        }

        /// <summary>
        /// A stored test shown with its own settings and encoder settings. False while a form is open.
        /// </summary>
        public bool ShowFromDBtest(TestSettings _testsettings, EncoderSettings _encoder)
        {
            if (form != null)
            {
                return false;
            }

            CreaForm();
            form.InitializePlots(_encoder);

            ensayo_ejecutado = new Ensayo_extended(_testsettings);
            ensayo_ejecutado.TypeTest = 0;
            return true;
        }

        /// <summary>
        /// A test of a legacy test file shown read-only (FormShowTestLoaded), with the settings,
        /// buffers and viewer it comes with; it is drawn when its page appears. False while a form
        /// is open.
        /// </summary>
        public bool ShowTestLoaded(Ensayo_extended _ensayo)
        {
            if (form != null)
            {
                return false;
            }

            form = new FormShowTestLoaded();
            form.setTitle("TIME Test.");
            setEvents();
            form.InitializePlots(new EncoderSettings());

            ensayo_ejecutado = _ensayo;
            form.IsRefreshPlotEnabledAtLoading = true;
            return true;
        }

        void CreaForm()
        {
            form = new FormTimeTestRun();
            form.setTitle("TIME Test.");
            setEvents();
            form.bStop.IsEnabled = false;
        }

        /// <summary>
        /// With a trigger other than the operation, the record starts before the trigger: a line
        /// marks the trigger instant (the origin of the times) on the current and contacts plots.
        /// </summary>
        internal void ComprobarLineaDePretrigger(TestSettings _testsettings)
        {
            bool pretrigger = !_testsettings.IsTriggerOpertionSelected;
            form.plot.setLineaPretrigger(pretrigger);
            form.plotContact.setLineaPretrigger(pretrigger);
        }

        protected void setEvents()
        {
            form.FireEventClosingPage += Form_FireEventClosingPage;
            form.FireFormClosed += Form_FireFormClosed;

            form.bStart.Clicked += BStart_Clicked;
            form.bStop.Clicked += BStop_Clicked;
            form.bSave.Clicked += BSave_clicked;
            form.bShowForm.Clicked += BShowForm_Clicked;
            form.bsettings.Clicked += Bsettings_Clicked;
            form.bShowDataResults.Clicked += BShowDataResults_Clicked;
            form.bZoomAll.Clicked += BZoomAll_Clicked;
            form.bShowLegend.Clicked += BShowLegend_Clicked;
            form.bShowEncoder.Clicked += BShowEncoder_Clicked;
            form.bCursores.Clicked += BCursores_Clicked;
            form.Appearing += Form_Appearing;
        }

        private void Form_FireFormClosed()
        {
            DisposeForm();
            ObleLix.MVC.controladorAlarm.Clear();
        }

        /// <summary>
        /// A stored test is drawn once, when its page first appears; not running, its results, zoom
        /// and report buttons are enabled and its results panel opens, as after a run.
        /// </summary>
        private void Form_Appearing(object sender, EventArgs e)
        {
            if (form != null && form.IsRefreshPlotEnabledAtLoading)
            {
                form.IsRefreshPlotEnabledAtLoading = false;
                PintaResultados();
                BlockScreen(false);
                BShowDataResults_Clicked(this, EventArgs.Empty);
            }
        }

        private async void BShowForm_Clicked(object sender, EventArgs e)
        {
            await ObleLix.Forms.Dialogs.ToastDlg.ShowLoading();
            ObleLix.MVC.controladorOpentest.ShowTestReceived(ensayo_ejecutado, TestID);
            ObleLix.Forms.Dialogs.ToastDlg.Hide();
        }

        async void Bsettings_Clicked(object sender, EventArgs e)
        {
            form.b_.Expand(false);
            await ObleLix.Forms.Dialogs.ToastDlg.ShowLoading();
            ObleLix.MVC.controladorSettings.Init();
            ObleLix.MVC.controladorSettings.Show();
            ObleLix.Forms.Dialogs.ToastDlg.Hide();
        }

        void BZoomAll_Clicked(object sender, EventArgs e)
        {
            form.plot.ZoomAll();
            form.plotEncoder.ZoomAll();
            form.plotContact.ZoomAll();
        }

        void BShowLegend_Clicked(object sender, EventArgs e)
        {
            bool visible = !form.plot.IsLegendVisible;
            form.plot.IsLegendVisible = visible;
            form.plotEncoder.IsLegendVisible = visible;
            form.plotContact.IsLegendVisible = visible;
            Marca(form.bShowLegend, visible);
        }

        /// <summary>
        /// The encoder plot and the current plot share a place: one shows at a time, each with its
        /// cursor label.
        /// </summary>
        void BShowEncoder_Clicked(object sender, EventArgs e)
        {
            bool encoder = !form.plotEncoder.View.IsVisible;
            form.plotEncoder.View.IsVisible = encoder;
            form.plotEncoder.cursores.ValueLabel.IsVisible = encoder;
            form.plot.View.IsVisible = !encoder;
            form.plot.cursores.ValueLabel.IsVisible = !encoder;
            Marca(form.bShowEncoder, encoder);
        }

        /// <summary>
        /// The cursors go to the first transition of main contact 1 (the middle of the record if
        /// it has none) and the labels read the curves there.
        /// </summary>
        void BCursores_Clicked(object sender, EventArgs e)
        {
            bool activos = !form.plot.cursores.IsActive;
            double posicion = 0;
            SectorViewer sv = ensayo_ejecutado?.SectorviewerOwner;
            if (sv != null)
            {
                posicion = sv.PtConct[2].Posicion > 0 ? sv.TmpAuxCnt[2, 0] : sv.select_tiempo(sv.TagEnsayo) / 2;
            }
            form.plot.cursores.setActive(activos, posicion);
            form.plotEncoder.cursores.setActive(activos, posicion);
            Marca(form.bCursores, activos);
        }

        static void Marca(ObleLix.Controles.SELLEZOButton _b, bool _on)
        {
            _b.BackgroundColor = _on ? _b.ColorON : _b.MainColor;
        }

        async void BStop_Clicked(object sender, EventArgs e)
        {
            await Task.Run(() =>
            {
                CYMEVIADevice.Targets.BPC700.SendStopFunction(TestID);
            });

            Started = false;
            BlockScreen(Started);
        }

        async void BStart_Clicked(object sender, EventArgs e)
        {
            ObleLix.MVC.controladorAlarm.Clear();

            byte IdOfTest = GetTestId();
            form.HeaderIndicator.testStatus.ClearLogStatus();

            // The previous run's data and plots go, so they cannot be saved with this one.
            ensayo_ejecutado.TestResults.Clear();
            ensayo_ejecutado.DatoEnc = null;
            form.InitializePlots();

            SetIsReadyToSave(false);
            await Task.Run(() =>
            {
                CYMEVIADevice.Targets.BPC700.SendStartFunction(IdOfTest);
            });

            Started = true;
            BlockScreen(Started);
        }

        /// <summary>
        /// The instrument reports the test done: its buffers are received, then decoded and shown.
        /// </summary>
        protected async override Task<bool> FunctionExecuteTest()
        {
            ObleLix.Forms.MessageShow.MsgBox.MessageShow(LANDABEX.clases.Traduccion.translate.get(52) + "...", true);

            ObleLix.MVC.controladorRecepcionTest.startCMD();
            Seltetec.clases.Error errors = await ObleLix.MVC.controladorRecepcionTest.ReceiveData(ensayo_ejecutado.TestResults, NUM_BUFFERS, false);
            ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);

            if (errors.HasError)
            {
                ObleLix.MVC.controladorRecepcionTest.stopCMD();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(LANDABEX.clases.Traduccion.translate.getError(), LANDABEX.clases.Traduccion.translate.get(53) + "!", LANDABEX.clases.Traduccion.translate.getClose());
                }));
            }
            else
            {
                SetIsReadyToSave(true);
                ensayo_ejecutado.Ensayo.Fecha = DateTime.Now.ToShortDateString();
                ensayo_ejecutado.Ensayo.Hora = DateTime.Now.ToShortTimeString();
                // Made on the connected instrument: its model byte (7, 6) as the test's model (700, 600).
                ensayo_ejecutado.Model = (ushort)((int)Seltetec.Versiones_hardware.Model_device * 100);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(async () =>
                {
                    await FuncShowResults(errors);
                }));
            }
            return errors.IsOk;
        }

        /// <summary>
        /// Decodes the buffers, draws the plots and opens the results panel. Whatever happens,
        /// reception stops and the screen is unblocked.
        /// </summary>
        protected async Task<bool> FuncShowResults(Seltetec.clases.Error errors)
        {
            try
            {
                ObleLix.Forms.MessageShow.MsgBox.MessageShow(LANDABEX.clases.Traduccion.translate.get(54) + "...", true);
                TestSettings settings = Device.settings.testSettings;
                ensayo_ejecutado.SectorviewerOwner = await ensayo_ejecutado.GetdataFromTestReceived(settings, false);
                DecodificaEncoder(Device.settings.encoderSettings);

                PintaResultados();
                ComprobarLineaDePretrigger(settings);
                BShowDataResults_Clicked(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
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
                    await ObleLix.Forms.Dialogs.ToastDlg.Show(LANDABEX.clases.Traduccion.translate.get(56) + "!");
                }
            }
            return !errors.HasError;
        }

        /// <summary>
        /// The analog input as the encoder settings choose: travel, voltage or current; nothing
        /// when no encoder is selected.
        /// </summary>
        void DecodificaEncoder(EncoderSettings _encoder)
        {
            ControladorEncoderReceived controlEnc = new ControladorEncoderReceived(Device.settings.testSettings, _encoder);
            if (_encoder.IsTravellingSelected)
                controlEnc.GetData(ensayo_ejecutado);
            else if (_encoder.IsVoltageMeasureSelected)
                controlEnc.GetDataForVoltageMeasure(ensayo_ejecutado);
            else if (_encoder.IsCurrentMeasureSelected)
                controlEnc.GetDataForCurrentMeasure(ensayo_ejecutado);
            form.plotEncoder.SetLabelForLegend(_encoder);
        }

        /// <summary>
        /// The decoded test into the plots: coil currents, contacts and, when there is one, the
        /// encoder curve, over the record length.
        /// </summary>
        void PintaResultados()
        {
            SectorViewer sv = ensayo_ejecutado.SectorviewerOwner;
            if (sv == null) return;
            int tiempo = sv.select_tiempo(sv.TagEnsayo);
            uint muestras = ensayo_ejecutado.TestResults.GetSizeOfBuffer(ObleLix.ReceivedBuffer.BUFFER_ICLOSE_ITRIP);

            form.plot.setDataIcandIo(sv.DatoAn, tiempo, muestras);
            form.plot.CheckYScale();
            form.plotContact.setDataContacts(sv, tiempo);
            if (ensayo_ejecutado.DatoEnc != null)
            {
                form.plotEncoder.setDataForEncoder(ensayo_ejecutado.DatoEnc, tiempo, muestras);
                form.plotEncoder.CheckYScaleEncoder(ensayo_ejecutado);
            }
        }
    }
}
