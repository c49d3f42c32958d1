using Seltetec.Componentes;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// The instrument's battery as last reported (the battery message, every few seconds while
    /// connected). A disconnection leaves no level to show.
    /// </summary>
    class ControladorBattery
    {
        internal bool HayNivel { get; private set; }
        internal float Voltios { get; private set; }
        internal bool Cargando { get; private set; }

        internal void SetBatteryValues()
        {
            Voltios = CYMEVIA700Core.CYMEVIADevice.settings.hardwareStatus.BatteryValue1;
            Cargando = CYMEVIA700Core.CYMEVIADevice.settings.hardwareStatus.IsBatteryLoading;
            HayNivel = true;
        }

        internal void SetBatteryOffbyDisconnection()
        {
            HayNivel = false;
            Voltios = 0;
            Cargando = false;
        }
    }
}
