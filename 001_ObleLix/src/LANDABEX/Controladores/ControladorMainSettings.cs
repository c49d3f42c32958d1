/*
 * Binds the main settings page to the device's settings object. Init must run before Show, which
 * displays the form Init creates, and Guardar runs from that form's accept event. Each Init builds
 * a fresh page holding the values of that moment.
 */
using ObleLix;
using ObleLix.Controladores;
using ObleLix.Settings;
using LANDABEX.Forms.Configuracion;
using Seltetec.Componentes;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// Controller of the main settings page. Init fills the page from the device settings; Accept
    /// writes the page back, copies the header into the test settings (UpdateUserTestSettings) and
    /// saves the settings file.
    /// </summary>
    public class ControladorMainSettings : ControladorBase
    {
        internal FormMainSettings form;

        /// <summary>
        /// Looked up on each use rather than stored, so every read and write goes through the
        /// device's settings property.
        /// </summary>
        private CYMEVIA700Settings settings { get { return CYMEVIA700Core.CYMEVIADevice.settings; } }

        public override void Init()
        {
            form = new FormMainSettings();
            form.Estacion.setValue(settings.NombreEstacion_Global);
            form.RefInterruptor.setValue(settings.RefInterrtptor_Global);
            form.Circuito.setValue(settings.NombreCircuito_Global);
            form.Modelo.setValue(settings.Modelo_Global);
            form.Operador.setValue(settings.ID_Operador_Global);
            form.Fabricante.setValue(settings.Fabricante_Global);
            form.Idioma.setValue(settings.IndexOfLanguage);
            // The enum's numeric value is the segment index, and Guardar casts SelectedSegment
            // back the same way, so the segment order must match the enum.
            form.TipoControl.set((int)settings.Type_NUM_CONTROL);
            form.FirePushedAcceptButton += Guardar;
        }

        internal override async void Show()
        {
            await App.Instance.MDPage.ShowNoModal(form, false);
        }

        internal void Guardar()
        {
            settings.NombreEstacion_Global = form.Estacion.getValue();
            settings.RefInterrtptor_Global = form.RefInterruptor.getValue();
            settings.NombreCircuito_Global = form.Circuito.getValue();
            settings.Modelo_Global = form.Modelo.getValue();
            settings.ID_Operador_Global = form.Operador.getValue();
            settings.Fabricante_Global = form.Fabricante.getValue();
            settings.IndexOfLanguage = form.Idioma.getValue();
            settings.Type_NUM_CONTROL = (DeviceSettings.TYPE_CONTROL)form.TipoControl.SelectedSegment;
            // Runs after the fields above so the test settings take the new values, and before
            // Save so the file holds them.
            settings.UpdateUserTestSettings();
            settings.Save();
        }
    }
}
