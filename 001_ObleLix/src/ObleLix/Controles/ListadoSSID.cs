using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// The instrument Wi-Fi networks found by a scan: a header over a ListaSSID.
    /// </summary>
    public class ListadoSSID : StackLayout
    {
        public Label Header;
        public ListaSSID InternalList;

        public ListadoSSID()
        {
            Orientation = StackOrientation.Vertical;
            Header = new Label { Text = "Wi-Fi networks:", FontAttributes = FontAttributes.Bold };
            InternalList = new ListaSSID();
            Children.Add(Header);
            Children.Add(InternalList);
        }

        public void Clear()
        {
            InternalList.Clear();
        }
    }
}
