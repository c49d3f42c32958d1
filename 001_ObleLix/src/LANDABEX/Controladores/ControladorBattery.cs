namespace LANDABEX.Controladores
{
    /// <summary>
    /// The instrument's battery as last reported. With no instrument connected there is no level
    /// to show; the battery messages come with the connection issue.
    /// </summary>
    class ControladorBattery
    {
        internal bool HayNivel { get; private set; }

        internal void SetBatteryOffbyDisconnection()
        {
            HayNivel = false;
        }
    }
}
