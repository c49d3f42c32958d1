using ObleLix.controles.InterfacesControls;
using Xamarin.Forms;

namespace ObleLix.Forms
{
    /// <summary>
    /// Base of the app's pages. EncoderContainer is the page's outer grid, where floating panels
    /// and dialogs are laid over the content.
    /// </summary>
    public class BaseContentPage : ContentPage, IEncoderListener
    {
        public Grid EncoderContainer { get; protected set; }

        public BaseContentPage()
        {
            EncoderContainer = new Grid();
            Content = EncoderContainer;
        }

        public void setTitle(string _title)
        {
            Title = _title;
        }

        /// <summary>
        /// The instrument's wheel steps reach the active control through SELLEZOEncoder; the page
        /// itself draws no wheel.
        /// </summary>
        public virtual void showWheel()
        {
        }
    }
}
