using System.Collections;
using ObleLix.clases;
using ObleLix.Controles;
using Xamarin.Forms;

namespace ObleLix.customcontrols
{
    /// <summary>
    /// Side-menu content of the saved connections: the list of ConnectionItemXml entries and the
    /// Delete and Connect buttons, enabled once an entry is picked. FireClicked gives 0 for delete
    /// and 1 for connect, with the picked entry; a deleted entry also leaves the list.
    /// </summary>
    public class ctrlMenuConnections : StackLayout
    {
        internal delegate void EventClicked(int source, ListaCINCODEVICES.Data item);
        internal event EventClicked FireClicked;

        ListaDALBELIOItems lista;
        SELLEZOButton bdelete;
        SELLEZOButton bconnect;

        public ctrlMenuConnections()
        {
            Orientation = StackOrientation.Vertical;
            lista = new ListaDALBELIOItems();
            lista.ItemSelected += (s, e) => { EnableButtons(e.SelectedItem != null); };

            bdelete = SELLEZOButton.Factory("Delete", 18, idBig: false);
            bdelete.setMainColor(Color.DarkRed);
            bdelete.Clicked += (s, e) =>
            {
                ListaCINCODEVICES.Data item = lista.SelectedItem as ListaCINCODEVICES.Data;
                FireClicked?.Invoke(0, item);
                lista.remove(item);
                EnableButtons(false);
            };
            bconnect = SELLEZOButton.Factory("Connect", 18, idBig: false);
            bconnect.setMainColor(Color.DarkGreen);
            bconnect.Clicked += (s, e) => { FireClicked?.Invoke(1, lista.SelectedItem as ListaCINCODEVICES.Data); };

            StackLayout botones = new StackLayout { Orientation = StackOrientation.Horizontal };
            botones.Children.Add(bdelete);
            botones.Children.Add(bconnect);

            Children.Add(new Label { Text = "Saved connections:", FontAttributes = FontAttributes.Bold });
            Children.Add(lista);
            Children.Add(botones);
            EnableButtons(false);
        }

        /// <summary>
        /// Refills the list from the saved connections (IP, serial or SSID, and link type).
        /// </summary>
        internal void addConns()
        {
            lista.Clear();
            foreach (DictionaryEntry entry in ConnectionItemXml.Instancia.tablaItems)
            {
                DataItem item = entry.Value as DataItem;
                lista.Add(item.IP, item.SN, item.ConnType);
            }
        }

        internal void EnableButtons(bool _enabled)
        {
            bdelete.IsEnabled = _enabled;
            bconnect.IsEnabled = _enabled;
        }
    }
}
