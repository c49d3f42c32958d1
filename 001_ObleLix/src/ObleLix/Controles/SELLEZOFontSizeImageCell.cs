using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// List cell of the app's lists of items: the item's Text over its Detail (colours set on
    /// the list's template).
    /// </summary>
    public class SELLEZOFontSizeImageCell : ImageCell
    {
        public SELLEZOFontSizeImageCell()
        {
            this.SetBinding(TextProperty, "Text");
            this.SetBinding(DetailProperty, "Detail");
        }
    }
}
