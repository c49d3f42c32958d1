using ObleLix;
using ObleLix.clases;
using ObleLix.Controladores;
using ObleLix.Forms;
using LANDABEX.Controladores;
using LANDABEX.Controladores.MainForm;
using Seltetec.Componentes;
using CyreTo;
using Xamarin.Forms;

namespace LANDABEX
{
    /// <summary>
    /// The Forms application. The constructor puts the main menu on screen (MainPage, MDPage and
    /// FormNavigator are one navigation page) before permissions are asked, so the refusal alert
    /// and the forced exit have a page. Once permissions are granted MainActivity calls StartApp,
    /// which creates the device and the controllers, then Init, which loads the saved state.
    /// </summary>
    public class App : Application
    {
        public static App Instance { get; private set; }

        public MainFormNavigation MDPage { get; private set; }

        public MainFormNavigation FormNavigator { get { return MDPage; } }

        private MainForm mainForm;

        public App()
        {
            Instance = this;
            // Until StartApp runs this application has no main controller; one left by an earlier
            // start in the same process belongs to pages that are gone (a refused start then exits
            // without it, as MainActivity expects).
            MVC.controladorMain = null;
            MVC.controladorTraduccion = new ControladorTraduccion();
            mainForm = new MainForm();
            MDPage = new MainFormNavigation(mainForm);
            MainPage = MDPage;
        }

        /// <summary>
        /// Runs once. The device object comes first: the main controller's encoder thread and the
        /// connection controller read it. The alarm controller needs MDPage's alarm item, and the
        /// menu is wired last, when every controller it calls exists.
        /// </summary>
        public void StartApp()
        {
            // Every folder lies under the one named for the device; the databases of the older
            // 600 and 700 folders beside it are moved into it (ControladorDBManagement).
            UtilPath.setPathRoot(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PriviVo", StatusLANDABEX.DEVICE_NAME_DEFAULT));
            UtilPath.crear_arbol_directorios(false);
            // The first read of CYMEVIADevice creates the one device object.
            CYMEVIA700Device device = CYMEVIA700Core.CYMEVIADevice;
            // The user's settings saved by the settings pages (the first start writes the defaults).
            device.settings.Init();
            device.settings.Load();

            MVC.controladorMain = new ControladorPrincipal();
            MVC.controladorMain.setFormControl(mainForm);
            MVC.controladorConexion = new ControladorConexion();
            MVC.controladorMantenimiento = new ControladorMantenimiento();
            MVC.controladorManagementTestTCE = new LANDABEX.Controladores.Test.ControladorManagementTestTCE();
            MVC.controladorAlarm = new ControladorAlarm();
            MVC.controladortargetXML = new ControladorTargetXML();
            MVC.controladorOpentest = new ControladorOpenTest();
            MVC.controladorBattery = new ControladorBattery();
            MVC.controladorSelectTest = new LANDABEX.Controladores.Test.ControladorSelectTest();
            MVC.controladorExecuteTest = new LANDABEX.Controladores.Test.ControladorExecuteTest();
            MVC.controladorRecepcionTest = new LANDABEX.Controladores.Test.ControladorRecepcionTest();
            MVC.controladorOpenCLoseTest = new LANDABEX.Controladores.Test.ControladorOpenCLoseTest();
            MVC.controladorTCE = new LANDABEX.Controladores.Test.ControladorTCE();
            MVC.controladorDB = new LANDABEX.dataBase.ControladorDB();
            MVC.controladorAppSettings = new LANDABEX.Controladores.Settings.ControladorAppSettings();
            MVC.controladorDBManagement = new LANDABEX.Controladores.DB.ControladorDBManagement();
            MVC.controladorMainSettings = new ControladorMainSettings();
            MVC.controladorSettings = new ControladorSettings();
            MVC.controladorFileManager = new ControladorFileManager();

            MVC.controladorMain.SetItemsEvents();
        }

        /// <summary>
        /// Loads the saved connections and the shipped firmware list, and shows the menu as it is with no instrument connected.
        /// </summary>
        public void Init()
        {
            MVC.controladorConexion.LoadConns();
            MVC.controladortargetXML.Load();
            MVC.controladorAppSettings.Load();
            StatusLANDABEX.UpdateDeviceName();
            mainForm.UpdateName();
            mainForm.EnableButtons(false);
        }

        /// <summary>
        /// Called on every change of the instrument link: the toolbar's connection icon follows it.
        /// </summary>
        public void setConnection(bool on)
        {
            MDPage.setConnection(on);
        }
    }
}
