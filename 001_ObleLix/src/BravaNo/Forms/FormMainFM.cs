/*
 * Builds a Xamarin.Forms main screen with four buttons and an image-and-legend panel, taking all
 * translated texts from controladorTraduccion by numeric key. The constructor must run
 * CreateControls first, because EnableButtons and Cargar_cadenas write to the buttons it creates.
 * CreateGraphicAndLegends then places the panel in the base grid, and Cargar_cadenas sets every
 * caption and the title. Cargar_cadenas can be called again later to re-apply the texts.
 */
using System;
using ObleLix.Controles;
using ObleLix.Forms;
using static ObleLix.MVC;
using ObleLix.Controles;
using DBManager;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace  BravaNo.Forms
{

    public class FormMainFM : FormHelpCloseBase
    {
       
        public SELLEZOButton bImport;
        public SELLEZOButton bShare;
        public SELLEZOButton bTCETest;
        public SELLEZOButton bImportDBtoLocalSite;
        private FormGraphicAndLegendOneLabel slright;
        
        /// <summary>
        /// Casts the application's current main page, and throws InvalidCastException when that
        /// page is not a MainFormNavigation.
        /// </summary>
        public MainFormNavigation getMainPage()
        {
            return (MainFormNavigation) Application.Current.MainPage;
        }
       

        public FormMainFM():base()
        {
            CreateControls();
            EnableButtons(true);
            this.SizeChanged += OnSizeChanged;
            setTitle(controladorTraduccion.Get(5) + ".");

            CreateGraphicAndLegends();
            Cargar_cadenas();
            
        }

  

        public override void Cargar_cadenas()
        {
                // Guards calls made before CreateGraphicAndLegends has created the panel; the
                // buttons have no such guard, so CreateControls must already have run.
                if(slright != null)
                {
                    slright.settext1(controladorTraduccion.Get(289));
                    slright.settext2(controladorTraduccion.Get(290));
                }
                
                bImport.Text=controladorTraduccion.Get(287);
                bShare.Text=controladorTraduccion.Get(288);
                bTCETest.Text = "Import Test from CYMEVIA-TCE";
                
                // The null-coalesce keeps Text from being null when key 280 has no entry; the
                // other captions get no fallback.
                bImportDBtoLocalSite.Text = controladorTraduccion.Get(280) ?? "";
            
                setTitle(controladorTraduccion.Get(5) + ".");
        }       

        public override void SaveData()
        {
          

        }


        
        
        /// <summary>
        /// Sets the base grid to white, then configures the panel's image, fonts, sizes and four
        /// texts (the last two empty). It adds the panel at column 1, row 0 of the base grid.
        /// </summary>
        protected void CreateGraphicAndLegends(){
            this.grid.BackgroundColor = Color.White;
            this.slright = new FormGraphicAndLegendOneLabel();
            this.slright.ReDimGrid();
            this.slright.setLocalFireEventPushed();
            this.slright.EggEnabled = true;
            this.slright.setImage("maintenancePage");
            this.slright.setFontFamily3("Oswald_Bold.ttf#Oswald_Bold");
            this.slright.settext3("");
            this.slright.settext4("");
            this.slright.settext1(controladorTraduccion.Get(289));
            this.slright.settext2(controladorTraduccion.Get(290));
            this.slright.setsize1(75);
            this.slright.setsize4(70);
            this.grid.Children.Add((View) this.slright, 1, 0);
        }
        
        /// <summary>
        /// Only bImport and bShare are switched; bTCETest and bImportDBtoLocalSite keep whatever
        /// state they already have.
        /// </summary>
        internal void EnableButtons(bool _enable)
        {
            bImport.IsEnabled=_enable;
            bShare.IsEnabled=_enable;
        }
        
        protected void OnSizeChanged(object sender , EventArgs e)
        {
        }
        
        /// <summary>
        /// Creates the four buttons and hands them to Addbutton in the order import, share,
        /// import-to-local-site, test, followed by an empty vertical StackLayout. These fields must
        /// be set here before any other member reads them.
        /// </summary>
        protected void CreateControls()
        {
            bImport = new SELLEZOButton();
            bShare = new SELLEZOButton();
            bTCETest = new SELLEZOButton();
            bImportDBtoLocalSite = new SELLEZOButton();
            
            Addbutton(bImport);
            Addbutton(bShare);
            Addbutton(bImportDBtoLocalSite);
            Addbutton(bTCETest);
            
            var sl = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start, 
                HorizontalOptions= 
                LayoutOptions.FillAndExpand,
                Padding = 2,
                
            };
            Addbutton(sl);
        }
     
        
    }
}
