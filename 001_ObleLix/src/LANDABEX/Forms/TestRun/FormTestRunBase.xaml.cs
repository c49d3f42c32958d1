/*
 * Builds the shared screen for running a test and wires up its controls through a fixed
 * constructor sequence. AddControls creates the header and the start, stop and save buttons.
 * AddControlsToSettings places a left settings grid. createRowButtons styles those buttons into a
 * vertical column and a floating menu. Each step calls a virtual hook, so derived forms fill in
 * their own controls before the next step runs. After construction, setButtonStatus and
 * BlockScreen switch the buttons between the running and idle states.
 */
using ObleLix.Controles;
using ObleLix.Forms;
using LANDABEX.Controles.TestRun;
using Xamarin.Forms;
namespace LANDABEX.Forms.TestRun
{
    public class FormTestRunBase : FormCloseBase
    {
        protected const int SIZE_BT = 150;
        protected const int SIZE_FONT = 18;
        /// <summary>
        /// Created in AddControls. OnParentSet disposes it and sets it to null once the page loses
        /// its parent, so any later use sees null.
        /// </summary>
        internal ctrlTestIndicatorHeader HeaderIndicator;
        internal SELLEZOButton bStart;
        internal SELLEZOButton bStop;
        internal SELLEZOButton bCursores;
        internal SELLEZOButton bShowDataResults;
        internal StackLayout slright;
        internal SELLEZOButton bSave;
        internal SELLEZOButton bShowForm;
        /// <summary>
        /// Floating menu built in createRowButtons over gridbase; it holds the save and PDF
        /// buttons, and derived forms add more items to it.
        /// </summary>
        internal PrilaFen.Controls.FloatingButtonMenu b_;
        internal bool IsRefreshPlotEnabledAtLoading;
        
        public FormTestRunBase()
        {
            // The order matters: AddControls must create bStart, bStop and bSave before
            // createRowButtons configures them. The virtual hooks called from these steps run
            // before any derived constructor body.
            AddControls();
            AddControlsToSettings();
            createRowButtons();
            // Replaces the bacept caption with the translated exit text.
            bacept.Text = LANDABEX.clases.Traduccion.translate.getExit();
        }
        internal Grid GridParent
        {
            get
            {
                return this.gridbase;
            }
        }
        protected virtual void createRowButtons()
        {
            StackLayout slButtonRow = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Margin = 2,
                Padding = 2
            };
            bStop.WidthRequest = 75;
            bStart.WidthRequest = 75;
            bStart.FontSize = 18;
            bStop.FontSize = 18;
            // The menu is created here rather than in AddControls, so an override of
            // createRowButtons must create it itself.
            b_ = new PrilaFen.Controls.FloatingButtonMenu(gridbase);
            b_.setImage("menu24.png");
            b_.setWidth(120);

            bShowForm = new SELLEZOButton { ImageSource = "pdf" };
            bShowForm.setMainColor(Color.DarkCyan);            
            bShowDataResults = new SELLEZOButton { ImageSource = "menu24.png" };
            bShowDataResults.WidthRequest = 75;
            bShowDataResults.CornerRadius = 5;
            bShowDataResults.setMainColor(Color.DarkCyan);
            // Starts disabled; setButtonStatus(false) or setButtonLoadedTestStatus enables it
            // later.
            bShowDataResults.IsEnabled = false;
            b_.Add(bSave); 
            b_.Add(bShowForm);            
            bStart.ImageSource = "play48";
            bStart.CornerRadius = 5;
            bStart.Text = "";
            bStart.setMainColor(Color.DarkCyan);
            bStop.ImageSource = "stop48";
            bStop.CornerRadius = 5;
            bStop.Text = "";
            bStop.setMainColor(Color.DarkCyan);
            slButtonRow.Children.Add(bStop);
            slButtonRow.Children.Add(bStart);
            slButtonRow.Children.Add(bShowDataResults);           
            // The column is shifted 110 units right and added to column 0 of the last row of
            // gridInternal.
            slButtonRow.TranslationX = 110;
            gridInternal.Children.Add(slButtonRow, 0, gridInternal.RowDefinitions.Count - 1);
        }
        private void SelectIDs_SelectedSegmentChanged(object sender, int e)
        {
        }
        protected override Grid CreateGrid()
        {
            grid = base.CreateGrid();
            // Two star rows split the height 2:8. The three added columns are weighted 15 : 0.0001
            // : 0.0005, so almost all of their star width goes to the first.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.0001, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.0005, GridUnitType.Star) });
            grid.Padding = 3;
            return grid;
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so the header indicator is disposed here.
            if (this.Parent == null)
            {
                HeaderIndicator.Dispose();
                HeaderIndicator = null;
            }
        }
        /// <summary>
        /// Hook called at the end of AddControls, before createRowButtons runs. Derived forms
        /// create controls here that their createRowButtons override relies on.
        /// </summary>
        protected virtual void FuncVAddControls()
        {
        }
        protected void AddControls()
        {
            HeaderIndicator = new ctrlTestIndicatorHeader();
            // The header fills row 0 and spans columns 0 to 2.
            grid.Children.Add(HeaderIndicator, 0, 3, 0, 1);
            slright = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
               ,Padding = 5
              ,VerticalOptions = LayoutOptions.StartAndExpand
              ,HorizontalOptions = LayoutOptions.FillAndExpand
            };
            
            // These translated captions are cleared in createRowButtons, where the buttons switch
            // to icons.
            bStart = new SELLEZOButton() { Text = LANDABEX.clases.Traduccion.translate.get(276) };
            bStop = new SELLEZOButton() { Text = LANDABEX.clases.Traduccion.translate.get(277) };
            bSave = new SELLEZOButton() { Text = "", ImageSource = "save2" };
            bSave.setMainColor(Color.DarkCyan);
            FuncVAddControls();
        }
        internal virtual void setButtonStatus(bool started)
        {
            // Running (true): start disabled, stop enabled, results disabled. Idle (false) is the
            // reverse.
            bStart.IsEnabled = !started;
            bStop.IsEnabled = started;
            bShowDataResults.IsEnabled = !started;
        }
        internal void setButtonLoadedTestStatus()
        {
            this.setButtonStatus(false);
        }
        internal void setTestSettings(string _svalue)
        {
        }
        protected virtual void FuncVAddControlsToSettings(Grid gLeft)
        {
        }
        protected void AddControlsToSettings()
        {
            // Filled by the FuncVAddControlsToSettings hook. Its rows split the height 6.5:3.5,
            // and it sits in row 1, column 0 of grid.
            Grid gLeft = new Grid
            {
                Padding = new Thickness(2, 2, 2, 2),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            gLeft.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6.5, GridUnitType.Star) });
            gLeft.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.5, GridUnitType.Star) });
            gLeft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(gLeft, 0, 1);
            this.FuncVAddControlsToSettings(gLeft);
        }
        internal void setSaveButtonEnabled( bool _enabled)
        {
            bSave.IsEnabled = _enabled;
        }
        /// <summary>
        /// Blocks or unblocks the UI buttons 
        /// </summary>
        /// <param name="started">start or stop</param>
        internal virtual void BlockScreen(bool started) { }
        /// <summary>
        /// Unblocks the screen through the possibly overridden BlockScreen, and always returns
        /// true.
        /// </summary>
        internal bool stopTestByCodeReceived()
        {
            this.BlockScreen(false);
            return true;
        }
    }
}
