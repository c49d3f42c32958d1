/*
 * Keeps one static current IEncoder and finds the nearest ancestor of an element that implements
 * IEncoderListener.
 */
using ObleLix.controles.InterfacesControls;
using Xamarin.Forms;

namespace ObleLix.clases.interfaces
{
  public class SELLEZOKeyboard
  {
    private static IEncoder EditableControl = null;

    public static void SetEditable(IEncoder _newControl)
    {
        EditableControl = _newControl;
    }

    public static IEncoderListener GetParentPage(VisualElement element)
    {
      if (element != null)
      {
          var parent = element.Parent;
          // The element itself is not checked; a null element, or no matching ancestor, gives
          // null.
          while (parent != null)
          {
             if (parent is IEncoderListener) return parent as IEncoderListener;
              parent = parent.Parent;
          }
      }
      return null;
    }
  }
}
