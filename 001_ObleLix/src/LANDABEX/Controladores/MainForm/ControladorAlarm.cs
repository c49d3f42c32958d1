using System.Collections.Generic;
using ObleLix.Forms;
using Seltetec.clases;
using LANDABEX.clases.Traduccion;
using LANDABEX.CustomControls.CustomForms;
using Xamarin.Forms;

namespace LANDABEX.Controladores.MainForm
{
    /// <summary>
    /// Controlador para tratar los alarmas del LANDABEX
    /// </summary>
    class ControladorAlarm
    {
        /// <summary>
        /// control para saber si existen alarmas activas
        /// </summary>
        internal bool IsAlarmActive { get; set; }
        /// <summary>
        /// messages log
        /// </summary>
        private List<CYMEVIAMessages> MSGs;
        /// <summary>
        /// Inicializa el log y se suscribe al clic del icono de alarma
        /// </summary>
        internal ControladorAlarm()
        {
            MSGs = new List<CYMEVIAMessages>();
            App.Instance.MDPage.itemAlarm.Clicked += ItemAlarm_Clicked;
        }
        /// <summary>
        /// Para añadir un messages log código y texto del mensaje
        /// </summary>
        /// <param name="_code">código del mensaje</param>
        /// <param name="_msg">Texto del mensaje</param>
        internal void Add(byte _code, string _msg)
        {
            MSGs.Add(new CYMEVIAMessages { msg = _msg, code = _code });
            // Only codes 0x10, 0x11 and 0x1d light the alarm icon. Other codes are logged without
            // changing the icon. Adding a message never turns the icon off; only Clear does.
            if (_code == 0x11 || _code == 0x10 || _code == 0x1d)
            {
                App.Instance.MDPage.itemAlarm.Activo = true;
                App.Instance.MDPage.updateAlarm(true);
            }
        }
        /// <summary>
        /// Para visualizar un Float Panel con los messages log
        /// </summary>
        /// <param name="sender"> LAyout pulsado</param>
        /// <param name="e">Eventos del layout</param>
        private void ItemAlarm_Clicked(object sender, System.EventArgs e)
        {
            // The panel opens only while IsAlarmActive is true, whether or not the icon is lit;
            // otherwise a notice is shown instead.
            if (IsAlarmActive)
            {
                try
                {
                    BaseContentPage page;
                    // With only the root page on the stack, no panel is shown. The top page must
                    // be a BaseContentPage, or the cast throws and the handler below catches it.
                    if (App.Instance.MDPage.Navigation.NavigationStack.Count > 1)
                        page = (BaseContentPage)App.Instance.MDPage.Navigation.NavigationStack[
                            App.Instance.MDPage.Navigation.NavigationStack.Count - 1];
                    else
                    {
                        page = null;
                    }

                    if (page != null)
                    {

                        View temp = GetCtrl();
                        FloatingPanel ctrl = new FloatingPanel(null, page.EncoderContainer, temp);
                        ctrl.setHeaderText("MESSAGE LOG:",18);
                        ctrl.SetBackColorAlfa(0.3);
                        ctrl.setHeaderColor(Color.DarkCyan);
                        ctrl.setHeaderTextColor(Color.White);
                        ctrl.setFooterColor(Color.WhiteSmoke);
                        ctrl.setFooterTextColor(Color.Black);
                        ctrl.setModeCLose();
                        ctrl.Show();
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure while building or showing the panel goes to GetError, and the
                    // tap then does nothing more.
                    Error error = new Seltetec.clases.Error().GetError(ex);
                }
            }
            else
            {
                App.Instance.MDPage.DisplayAlert(ObleLix.clases.StatusLANDABEX.DEVICE_NAME,"Message log is enabled only at Test Execution Screen",translate.getOk());
            }

        }
        /// <summary>
        /// Para rellenar el control de mensajes log
        /// </summary>
        /// <returns>El control con el contenido rellenado</returns>
        private View GetCtrl()
        {
            // An empty log still gives an empty StackLayout, so the panel opens with no rows.
            View contenido = new StackLayout { Orientation = StackOrientation.Vertical };
            foreach (CYMEVIAMessages msg in MSGs)
            {
                Entry temp = new Entry();
                // The code byte prints in decimal, so 0x1d shows as "(29) text".
                temp.Text = string.Format("({0}) {1}", msg.code, msg.msg);
                ((StackLayout)contenido).Children.Add(temp);
            }
            return contenido;
        }
        /// <summary>
        /// para vaciar los mensajes log
        /// </summary>
        internal void Clear()
        {
            // The log and the alarm icon are reset together.
            MSGs.Clear();
            App.Instance.MDPage.itemAlarm.Activo = false;
            App.Instance.MDPage.updateAlarm(false);
        }
    }
}
