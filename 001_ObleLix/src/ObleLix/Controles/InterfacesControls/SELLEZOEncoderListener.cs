/*
 * Finds the page that hosts an encoder control and asks it to show the wheel. GetParentPage climbs
 * the Parent chain and returns the first ancestor that both implements IEncoderListener and is a
 * BaseContentPage or FloatingPopup; otherwise it returns null. ShowWheel casts the control to
 * VisualElement, so an IEncoder that is not one throws InvalidCastException.
 */
using Xamarin.Forms;
using ObleLix.Forms;
using Rg.Plugins.Popup.Services;
using LANDABEX.CustomControls.CustomForms;

namespace ObleLix.controles.InterfacesControls
{
    public class SELLEZOEncoderListener
    {
        public static async void ShowWheel(IEncoder activeControl)
        {
            if (activeControl != null)
            {
                IEncoderListener parent = GetParentPage((VisualElement)activeControl);

                if (parent != null)
                {
                    parent.showWheel();
                }
            }

        }

        public static IEncoderListener GetParentPage(VisualElement element)
        {
            if (element != null)
            {
                for (Element parent = element.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent is IEncoderListener)
                    {
                        if (parent is BaseContentPage || parent is FloatingPopup)
                            return parent as IEncoderListener;
                    }
                }
            }

            return null;
        }

        public static IEncoderListener getPage()
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
            {
                int index = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                Page child = Application.Current.MainPage.Navigation.NavigationStack[index];
                // Only the top page of the main page's navigation stack is checked. It must be a
                // BaseContentPage, and the as cast yields null if that page does not implement
                // IEncoderListener.
                if (!(child is BaseContentPage)) return null;
                return child as IEncoderListener;
            }
            return null;
        }

        internal static void Dispose()
        {
        }
    }
}
