using ObleLix.Controladores;
using LANDABEX.Controladores;
using LANDABEX.Controladores.MainForm;
using LANDABEX.Controladores.DB;
using LANDABEX.Controladores.Settings;
using LANDABEX.Controladores.Test;
using LANDABEX.dataBase;

namespace ObleLix
{
    /// <summary>
    /// Registry of the controllers: one instance of each, created by App.StartApp.
    /// </summary>
    public static class MVC
    {
        internal static ControladorTraduccion controladorTraduccion;
        internal static ControladorPrincipal controladorMain;
        internal static LANDABEX.Controladores.Test.ControladorManagementTestTCE controladorManagementTestTCE;
        internal static ControladorConexion controladorConexion;
        internal static ControladorAlarm controladorAlarm;
        internal static ControladorTargetXML controladortargetXML;
        internal static ControladorOpenTest controladorOpentest;
        internal static ControladorBattery controladorBattery;
        internal static ControladorFileManager controladorFileManager;
        internal static ControladorExecuteTest controladorExecuteTest;
        internal static ControladorRecepcionTest controladorRecepcionTest;
        internal static ControladorOpenCLoseTest controladorOpenCLoseTest;
        // Null until the issue of its job (stored tests) creates it.
        internal static ControladorTCE controladorTCE;
        internal static ControladorDB controladorDB;
        internal static ControladorMainSettings controladorMainSettings;
        internal static ControladorSettings controladorSettings;
        // Screens whose controllers come with their own issues; until then only Init/Show are known.
        internal static ControladorBase controladorSelectTest;
        internal static ControladorBase controladorMantenimiento;
        internal static ControladorDBManagement controladorDBManagement;
        internal static ControladorAppSettings controladorAppSettings;
    }
}
