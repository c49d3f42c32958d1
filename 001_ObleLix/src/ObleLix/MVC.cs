using ObleLix.Controladores;
using LANDABEX.Controladores;
using LANDABEX.Controladores.MainForm;

namespace ObleLix
{
    /// <summary>
    /// Registry of the controllers: one instance of each, created by App.StartApp.
    /// </summary>
    public static class MVC
    {
        internal static ControladorTraduccion controladorTraduccion;
        internal static ControladorPrincipal controladorMain;
        internal static ControladorConexion controladorConexion;
        internal static ControladorAlarm controladorAlarm;
        internal static ControladorTargetXML controladortargetXML;
        internal static ControladorOpenTest controladorOpentest;
        internal static ControladorBattery controladorBattery;
        internal static ControladorFileManager controladorFileManager;
        // Screens whose controllers come with their own issues; until then only Init/Show are known.
        internal static ControladorBase controladorMainSettings;
        internal static ControladorBase controladorSelectTest;
        internal static ControladorBase controladorMantenimiento;
        internal static ControladorBase controladorDBManagement;
    }
}
