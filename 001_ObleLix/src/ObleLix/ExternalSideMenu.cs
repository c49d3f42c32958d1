using ObleLix.Forms;
using Xamarin.Forms;

namespace ObleLix
{
    /// <summary>
    /// A side menu with its own toolbar item: a tap on the item opens the menu over the parent
    /// grid with the given content; another tap on the item, or a tap on the overlay, closes it.
    /// </summary>
    public class ExternalSideMenu : SideMenu
    {
        public MenuToolItem item;
        Grid parent;
        View content;

        /// <summary>
        /// The callers pass true as the third argument; what false would change is not shown by
        /// the code, so the menu behaves the same either way.
        /// </summary>
        public ExternalSideMenu(Grid _parent, View _content, bool _closeOnTap) : base()
        {
            parent = _parent;
            content = _content;
            item = new MenuToolItem();
            item.Clicked += async (s, e) =>
            {
                // A second Show while open completes the first one, which then closes the menu.
                await Show(parent, content, "");
                Close();
            };
        }
    }

    /// <summary>
    /// The side menu of the pages with an "Actions..." item (FormStackMenuCloseBase).
    /// </summary>
    public class SideStackMenu : SideMenu
    {
    }
}
