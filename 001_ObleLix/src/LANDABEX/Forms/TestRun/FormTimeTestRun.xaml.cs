/*
 * Builds the time-test run screen on top of FormTestRunBase: a signal plot and an encoder plot
 * overlaid in one cell above a contacts plot, plus extra zoom, legend, plot-switch, cursor and
 * settings buttons. Most controls are built inside the base constructor's hooks: FuncVAddControls
 * creates bsettings, FuncVAddControlsToSettings creates the plots, and the createRowButtons
 * override lays out the buttons. After that, the constructor adds a filtered/unfiltered selector.
 * Changing the selector reprocesses the executed test's analog data through the shared time-test
 * controller and redraws the plot. BlockScreen locks or unlocks the buttons and the window close
 * on the main thread.
 */
using ObleLix.Controles;
using ObleLix.CustomControl;
using ObleLix.Forms;
using Seltetec.CoreSettings;
using LANDABEX.Controladores.Test;
using LANDABEX.Controles.Plot;
using LANDABEX.Controles.TestRun;
using Xamarin.Forms;
namespace LANDABEX.Forms.TestRun
{
    public class FormTimeTestRun : FormTestRunBase
    {
        /// <summary>
        /// Created in createRowButtons and starts disabled; setButtonStatus and BlockScreen toggle
        /// it.
        /// </summary>
        internal SELLEZOButton bZoomAll;
        internal UserPlot plot;
        internal EncoderPlot plotEncoder;
        internal ContactsPlot plotContact;
        internal SegmentControl PusherSelector;
        internal SELLEZOButton bShowLegend;
        internal SELLEZOButton bShowEncoder;
        internal SELLEZOButton bsettings;
        /// <summary>
        /// By the time this body runs, the base constructor has already built the plots, bsettings
        /// and the button column through the overridden hooks.
        /// </summary>
        public FormTimeTestRun() : base()
        {
            createSelector();
            if (ObleLix.clases.StatusLANDABEX.IsFactoryFilterMeasureEnabled)
            {
                b_.Add(PusherSelector);
            }         
        }
        protected ControladorExecuteTimeTest controlador
        {
            // Reads the shared time-test controller on each access, so it always reflects the
            // current executed test.
            get { return ObleLix.MVC.controladorExecuteTest.time; }
          
        }
        /// <summary>
        /// Runs inside the base AddControls, before the createRowButtons override, which uses
        /// bsettings without creating it.
        /// </summary>
        protected override void FuncVAddControls()
        {
            bsettings = new SELLEZOButton { ImageSource = "sett" };
            bsettings.setMainColor(Color.DarkCyan);
        }
        protected View createSelector()
        {
            PusherSelector = new SegmentControl();
            PusherSelector.HeightRequest = 100;
            PusherSelector.WidthRequest = 300;
            PusherSelector.IsBorderedColor = true;
            PusherSelector.setLabelSize(14);
            // This second height request replaces the 100 set above.
            PusherSelector.HeightRequest = ObleLix.clases.Utils.SizeUtils.RequestHeight(30);
            PusherSelector.SelectedColor = Color.Cyan;
            PusherSelector.TintColor = Color.Black;
            PusherSelector.TintTextColor = Color.Black;
            PusherSelector.BackgroundColor = Color.Transparent;
            // Segment index 0 is "N_FILT" and index 1 is "FILT"; the change handler maps index 0
            // to unfiltered.
            PusherSelector.AddSegment("N_FILT");
            PusherSelector.AddSegment("FILT");
            PusherSelector.SelectedSegment = 1;// FILT default
            // The handler is attached after the default selection is set, so building the control
            // does not trigger reprocessing.
            PusherSelector.SelectedSegmentChanged += PusherSelector_SelectedSegmentChanged;
            return PusherSelector;
        }
        private void PusherSelector_SelectedSegmentChanged(object sender, int e)
        {
            // The floating menu is collapsed first, even when no data can be reprocessed.
            b_.Expand(false);
            if ((ObleLix.clases.StatusLANDABEX.IsFactoryFilterMeasureEnabled)
                && (controlador.ensayo_ejecutado != null)
              && (controlador.ensayo_ejecutado.SectorviewerOwner != null))
            {
                // Index 0 sets ISFiltered to false; any other index sets it to true.
                controlador.ensayo_ejecutado.SectorviewerOwner.ISFiltered = (e == 0) ? false : true;
                // Channel 3 of the results is reprocessed with the new filter setting, so DatoAn
                // below holds the filtered or unfiltered data.
                controlador.ensayo_ejecutado.SectorviewerOwner.ProcesaDatosAnalogicos(controlador.ensayo_ejecutado.TestResults[3],
                                                                                       controlador.ensayo_ejecutado.Ensayo,
                                                                                       controlador.ensayo_ejecutado.IsCYMEVIA500Test);
                // The reprocessed data, the time selection for the test tag, and the channel 3
                // buffer size are passed to the plot.
                this.plot.setDataIcandIo(controlador.ensayo_ejecutado.SectorviewerOwner.DatoAn,
                                         controlador.ensayo_ejecutado.SectorviewerOwner.select_tiempo(controlador.ensayo_ejecutado.SectorviewerOwner.TagEnsayo),
                                         controlador.ensayo_ejecutado.TestResults.GetSizeOfBuffer(3));
                controlador.form.plot.Invalidate(false);
                controlador.form.plot.CheckYScale();
            }
        }
        /// <summary>
        /// Replaces the base layout entirely and does not call base. It builds its own menu, adding
        /// bsettings between save and PDF, and a longer button column.
        /// </summary>
        protected override void createRowButtons()
        {
            StackLayout slButtonRow = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Margin = 2,
                Padding = 2
            };
            bsettings.WidthRequest = 150;
            bStop.WidthRequest = 75;
            bStart.WidthRequest = 75;
            bStart.FontSize = 18;
            bsettings.FontSize = 18;
            bStop.FontSize = 18;
            b_ = new PrilaFen.Controls.FloatingButtonMenu(gridbase);
            b_.setImage("menu24.png");
            b_.setWidth(120);

            bShowForm = new SELLEZOButton { ImageSource = "pdf" };
            bShowForm.setMainColor(Color.DarkCyan);
            bZoomAll = new SELLEZOButton { ImageSource = "zoomAll"};
            bZoomAll.WidthRequest = 75;
            bZoomAll.CornerRadius = 5;
            bZoomAll.setMainColor(Color.DarkCyan);
            bZoomAll.IsEnabled = false;
            bShowLegend = new SELLEZOButton { ImageSource = "legend2" };
            bShowLegend.setMainColor(Color.DarkCyan);
            bShowLegend.ColorON = Color.Orange;
            bShowEncoder = new SELLEZOButton { ImageSource = "switchPlot.png" };
            bShowEncoder.setMainColor(Color.DarkCyan);
            bShowEncoder.ColorON = Color.Orange;
            bShowDataResults = new SELLEZOButton { ImageSource = "menu24.png" };
            bShowDataResults.WidthRequest = 75;
            bShowDataResults.CornerRadius = 5;
            bShowDataResults.setMainColor(Color.DarkCyan);
            bShowDataResults.IsEnabled = false;
            b_.Add(bSave);
            b_.Add(bsettings);
            b_.Add(bShowForm);
            bStart.ImageSource = "play48";
            bStart.CornerRadius = 5;
            bStart.Text = "";
            bStart.setMainColor(Color.DarkCyan);
            bStop.ImageSource = "stop48";
            bStop.CornerRadius = 5;
            bStop.Text = "";
            bStop.setMainColor(Color.DarkCyan);
            bCursores = new SELLEZOButton { ImageSource = "cursores" };
            bCursores.WidthRequest = 75;
            bCursores.setMainColor(Color.DarkCyan);
            bCursores.ColorON = Color.Orange;
            // Column order from top to bottom: stop, start, results, zoom all, legend, plot
            // switch, cursors.
            slButtonRow.Children.Add(bStop);
            slButtonRow.Children.Add(bStart);
            slButtonRow.Children.Add(bShowDataResults);
            slButtonRow.Children.Add(bZoomAll);
            slButtonRow.Children.Add(bShowLegend);           
            slButtonRow.Children.Add(bShowEncoder);
            slButtonRow.Children.Add(bCursores);
            slButtonRow.TranslationX = 110;
            gridInternal.Children.Add(slButtonRow, 0, gridInternal.RowDefinitions.Count - 1);
        }
        internal override void setButtonStatus(bool started)
        {
            bStart.IsEnabled = !started;
            bStop.IsEnabled = started;
            // Same as the base rule, but zoom all is also disabled while running.
            bZoomAll.IsEnabled = !started;
            bShowDataResults.IsEnabled = !started;
        }
        protected override void FuncVAddControlsToSettings(Grid gLeft)
        {
            plot = new UserPlot();
            plot.InitializePlot(0, 1, 3000);
            plot.SetXTicksValuesVisibles(false);
            plotEncoder = new EncoderPlot();
            plotEncoder.Initialize();
            plotContact = new ContactsPlot();
            plotContact.InitializePlot(0, 1, 1000);
            // The signal and encoder plots share cell row 0, with their cursor labels on top. The
            // contacts plot takes row 1, the 3.5-star row.
            gLeft.Children.Add(plot.View, 0, 0);
            gLeft.Children.Add(plotEncoder.View, 0, 0);
            gLeft.Children.Add(plotContact.View, 0, 1);
            gLeft.Children.Add(plot.cursores.ValueLabel, 0, 0);
            gLeft.Children.Add(plotEncoder.cursores.ValueLabel, 0, 0);
            // Only the signal plot's cursor label is visible at first.
            plotEncoder.cursores.ValueLabel.IsVisible = false;
        }
        internal void InitializePlot()
        {
            // Unlike InitializePlots, this resets only the signal and encoder plots, with 3500
            // instead of 3000, and leaves the contacts plot and the encoder label formatter
            // unchanged.
            plot.InitializePlot(0, 1, 3500);
            plotEncoder.InitializePlot(0, 1, 3500);
        }
        internal override void BlockScreen(bool started)
        {
            // The changes are queued with BeginInvokeOnMainThread, so this method can return
            // before the buttons change.
            Device.BeginInvokeOnMainThread(() =>
            {
                bStart.IsEnabled = !started;
                bStop.IsEnabled = started;
                bsettings.IsEnabled = !started;
                // Disables the floating menu's own button, so none of its items can be reached
                // while running.
                b_.Get().IsEnabled = !started;
                // The condition amounts to started or the owner existing. BlockScreen(true) always
                // disables zoom, results and PDF. BlockScreen(false) re-enables them only when
                // SectorviewerOwner is set; with no owner they keep their earlier state.
                if (started || (!started && controlador.ensayo_ejecutado.SectorviewerOwner != null))
                {
                    bZoomAll.IsEnabled = !started;
                    bShowDataResults.IsEnabled = !started;
                    bShowForm.IsEnabled = !started;
                }
                // Locks the window close while a test runs and releases it when unblocked.
                ObleLix.clases.StatusLANDABEX.CloseWindowLocked = started;
            });
        }
        internal void InitializePlots()
        {
            plot.InitializePlot(0, 1, 3000);
            plotContact.InitializePlot(0, 1, 3000);
            plotEncoder.InitializePlot(0, 1, 3000);           
            // The encoder label unit comes from the global device encoder settings; the overload
            // below takes the unit from the settings it is given instead.
            plotEncoder.setPlotLaberFormatterForEncoder(0, 1, Seltetec.Componentes.CYMEVIA700Core.Device.settings.encoderSettings.GetUnit());
        }
        internal void InitializePlots(EncoderSettings _encSettings)
        {
            plot.InitializePlot(0, 1, 3000);
            plotContact.InitializePlot(0, 1, 3000);
            plotEncoder.InitializePlot(0, 1, 3000);
            plotEncoder.setPlotLaberFormatterForEncoder(0, 1, _encSettings.GetUnit());
        }
    }
}
