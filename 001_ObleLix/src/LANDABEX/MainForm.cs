using ObleLix;
using ObleLix.clases;
using ObleLix.clases.Utils;
using ObleLix.Controles;
using ObleLix.Forms;
using Xamarin.Forms;

namespace LANDABEX
{
    /// <summary>
    /// Main menu: a header (logo, app name, device name, version, serial number) over the buttons
    /// that open each area. ControladorPrincipal wires the buttons. Buttons that need the
    /// instrument stay disabled until a device start finishes. Back asks whether to leave the app.
    /// </summary>
    public class MainForm : BaseContentPage
    {
        internal SELLEZOButton bExecuteTest;
        internal SELLEZOButton bsettings;
        internal SELLEZOButton bMaintenance;
        internal SELLEZOButton bDBManagement;
        internal SELLEZOButton bOpenTest;
        internal SELLEZOButton bfilemanager;
        internal SELLEZOButton btestFunction;

        FormGraphicAndLegend header;

        public MainForm()
        {
            header = new FormGraphicAndLegend();
            header.setImage("scmfilemanager_100px");
            header.setsize1(30);
            header.setsize2(24);
            header.setsize3(20);
            header.setsize4(20);
            header.settext1(StatusLANDABEX.DEVICE_APP_NAME_NICE);
            header.settext3(SoftwareVersion.Device_software_3First);
            // Seven taps on the logo reveal the test-function button.
            header.EggEnabled = true;
            header.FireEventPushed += () => { btestFunction.IsVisible = true; };

            bExecuteTest = Boton("Execute test", Color.DarkGreen);
            bsettings = Boton("Settings", Color.DarkCyan);
            bfilemanager = Boton("USB file manager", Color.DarkCyan);
            bDBManagement = Boton("Databases", Color.DarkCyan);
            bOpenTest = Boton("Open test file", Color.DarkCyan);
            bMaintenance = Boton("Maintenance", Color.DarkCyan);
            btestFunction = Boton("Test function", Color.Gray);
            btestFunction.IsVisible = false;

            Grid botones = new Grid { Padding = SizeUtils.RequestWidth(20), RowSpacing = 10, ColumnSpacing = 10 };
            botones.Children.Add(bExecuteTest, 0, 0);
            botones.Children.Add(bsettings, 1, 0);
            botones.Children.Add(bfilemanager, 2, 0);
            botones.Children.Add(bDBManagement, 0, 1);
            botones.Children.Add(bOpenTest, 1, 1);
            botones.Children.Add(bMaintenance, 2, 1);
            botones.Children.Add(btestFunction, 2, 2);

            StackLayout sl = new StackLayout { Orientation = StackOrientation.Vertical };
            sl.Children.Add(header);
            sl.Children.Add(botones);
            EncoderContainer.Children.Add(sl);

            UpdateName();
            EnableButtons(false);
        }

        private SELLEZOButton Boton(string _text, Color _color)
        {
            SELLEZOButton b = SELLEZOButton.Factory(_text, FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1));
            b.setMainColor(_color);
            b.TextColor = Color.White;
            return b;
        }

        /// <summary>
        /// Test execution, settings and the USB file manager talk to the instrument; databases,
        /// test files and maintenance work without it.
        /// </summary>
        internal void EnableButtons(bool _enable)
        {
            bExecuteTest.IsEnabled = _enable;
            bsettings.IsEnabled = _enable;
            bfilemanager.IsEnabled = _enable;
        }

        internal void UpdateName()
        {
            header.settext2(StatusLANDABEX.DEVICE_NAME);
            header.settext4(StatusLANDABEX.DALBELIO_SN);
        }

        protected override bool OnBackButtonPressed()
        {
            MVC.controladorMain?.SalirAplicacion();
            return true;
        }
    }
}
