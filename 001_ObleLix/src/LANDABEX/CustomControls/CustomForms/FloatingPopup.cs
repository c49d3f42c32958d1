using ObleLix.controles.InterfacesControls;
using Xamarin.Forms;

namespace LANDABEX.CustomControls.CustomForms
{
    /// <summary>
    /// A page shown floating over the screen; like BaseContentPage it takes the wheel steps of
    /// its active control.
    /// </summary>
    public class FloatingPopup : ContentPage, IEncoderListener
    {
        public virtual void showWheel()
        {
        }
    }
}
