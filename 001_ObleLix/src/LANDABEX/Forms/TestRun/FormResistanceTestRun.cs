/*
 * Builds the resistance test run page on top of FormTestRunBase: icon-only start and stop buttons,
 * a floating menu with save and PDF buttons, and a floating results panel over row 1 of the grid.
 * setButtonStatus and BlockScreen switch these controls between running and idle states.
 * BlockScreen also sets StatusLANDABEX.CloseWindowLocked to match the running state.
 */
using ObleLix.Controles;
using LANDABEX.Controles.TestRun;
using static ObleLix.MVC;
using ObleLix.clases.Utils;
using PrilaFen.Controls;
using Xamarin.Forms;
using Seltetec;
using ObleLix.clases;

namespace LANDABEX.Forms.TestRun
{
    public class FormResistanceTestRun: FormTestRunBase
    {
        internal ctrlTestDataResults dataTest;

        public FormResistanceTestRun()
        {
        }

        protected override void createRowButtons()
        {
            StackLayout slayout = new StackLayout
            {
                Orientation=StackOrientation.Horizontal,
                VerticalOptions=LayoutOptions.FillAndExpand,
                HorizontalOptions=LayoutOptions.Start,
                Margin=2,
                Padding=2
            };

            bStop.WidthRequest=75;
            bStart.WidthRequest=75;
            bStart.FontSize=18;
            bStop.FontSize=18;


            b_=new FloatingButtonMenu(gridbase);
            b_.setImage("menu24.png");
            b_.setWidth(120);

            bShowForm=new SELLEZOButton();
            bShowForm.ImageSource="pdf";
            bShowForm.setMainColor(Color.DarkCyan);
            // bShowDataResults must exist before setButtonStatus or BlockScreen run, since both
            // set its IsEnabled.
            bShowDataResults=new SELLEZOButton();
            bShowDataResults.ImageSource="menu24.png";
            b_.Add(bSave);
            b_.Add(bShowForm);


            //Start y stop

            bStart.ImageSource="play48";

            bStart.CornerRadius=5;
            bStart.Text="";
            bStart.setMainColor(Color.DarkCyan);

            bStop.ImageSource="stop48";
            bStop.CornerRadius=5;
            bStop.Text="";
            bStop.setMainColor(Color.DarkCyan);

            slayout.Children.Add(bStop);
            slayout.Children.Add(bStart);
            // Shifted 110 units right by translation, which moves it on screen without changing
            // its grid cell.
            slayout.TranslationX=110;
            gridInternal.Children.Add(slayout,0,gridInternal.RowDefinitions.Count-1);

            CreateViewResult();
        }

        void CreateViewResult()
        {

            dataTest=new ctrlTestDataResults();

            var panel = new CustomControls.CustomForms.FloatingPanel(null,grid,dataTest);
            panel.setHeaderText(clases.Traduccion.translate.get(538)+":",18);
            panel.setViewHeight(500);
            panel.setViewWidth(700);
            panel.setHeaderColor(Color.LightGray);
            panel.setHeaderTextColor(Color.Maroon);
            panel.setFooterVisible(false);
            grid.Children.Add(panel,0,1);
        }

        internal override void setButtonStatus(bool started)
        {
            bStart.IsEnabled=!started;
            bStop.IsEnabled=started;
            bShowDataResults.IsEnabled=!started;


        }


        /// <summary>
        /// Adds nothing, so this form puts no extra controls in the settings area.
        /// </summary>
        protected override void FuncVAddControlsToSettings(Grid gLeft)
        {

        }
        internal override void BlockScreen(bool started)
        {

            // Control changes are queued on the main thread, so callers off the UI thread can use
            // this.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                bStart.IsEnabled=!started;  //Bloqueo el botón de arranque
                bStop.IsEnabled=started;    //habilita el botón de stop

                b_.Get().IsEnabled=!started;
                // The condition reduces to started or owner set: results and form buttons are
                // disabled on start, and on stop they are re-enabled only when the executed test
                // has a SectorviewerOwner; otherwise they keep their previous state.
                if((started)||(!started&&controladorExecuteTest.resistencia.ensayo_ejecutado.SectorviewerOwner!=null))
                {

                    bShowDataResults.IsEnabled=!started;    //Bloquea el menú
                    bShowForm.IsEnabled=!started;    //Bloquea el menú
                }

                ObleLix.clases.StatusLANDABEX.CloseWindowLocked=started;

            });
        }


    }
}
