using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// The instruments that answered a network search: a header over a ListaCINCODEVICES.
    /// </summary>
    public class ListadoCINCODEVICES : StackLayout
    {
        public Label Header;
        public ListaCINCODEVICES InternalList;

        public ListadoCINCODEVICES()
        {
            Orientation = StackOrientation.Vertical;
            Header = new Label { Text = "Devices in the network:", FontAttributes = FontAttributes.Bold };
            InternalList = new ListaCINCODEVICES();
            Children.Add(Header);
            Children.Add(InternalList);
        }

        public void Clear()
        {
            InternalList.Clear();
        }
    }
}
