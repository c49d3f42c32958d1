/*
 * Provides a page base whose "Actions..." toolbar item opens a side stack menu, along with the
 * toolbar item types that react to it. Opening the menu raises FireEventOpen, which sets the menu
 * item's Activo to true. MenuToolItem then calls setInactivo(true) on every other IToolbarElement
 * item of its parent page, which disables them and swaps in their disabled icons; closing the menu
 * reverses this. The constructor builds the menu before the toolbar item because the item's click
 * handler and the menu's event handlers refer to each other's fields.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObleLix.Forms
{
	public class FormStackMenuCloseBase : FormCloseBase
    {
        internal MenuToolItem mainmenu;
        internal SideStackMenu menu;


        public FormStackMenuCloseBase() : base()
        {
            createMenu();
            createItems();
        }


        private void createItems()
        {
            mainmenu = new MenuToolItem{Text = "Actions...", Order = ToolbarItemOrder.Primary };
            mainmenu.Clicked += async (s, e) =>
            {
                // Show is awaited with the grid that CreateControl assigns, and Close runs only
                // after Show's task completes.
                await menu.Show(grid, "");
                menu.Close();
            };
            ToolbarItems.Add(mainmenu);
        }
        private void createMenu()
        {
            menu = new SideStackMenu();
            menu.FireEventClosed += Menu_FireEventClosed;
            menu.FireEventOpen += Menu_FireEventOpen;
        }

        internal void Addmenu(View _menuiten)
        {
            menu.Add(_menuiten);
        }


        protected virtual Grid CreateControl()
        {
            // Two equal columns and three rows sized 1:9:1, so the middle row gets 9/11 of the
            // height inside the 2-unit padding; 550 units split into 50, 450 and 50.
            this.grid = new Grid {  VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(2) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(9, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            return grid;
        }

        private void Menu_FireEventOpen()
        {
            mainmenu.Activo = true;
        }

        private void Menu_FireEventClosed()
        {
            mainmenu.Activo = false;
        }

    }
	public class SELLEZOToolItem : ToolbarItem, IToolbarElement
	{
        Boolean pushed;
        protected FileImageSource IconBackup;

        public FileImageSource IconDisabled;

        public SELLEZOToolItem()
        {
            // Until setIcon is called, IconBackup is the empty icon and IconDisabled is
            // unassigned, so setInactivo shows no real icon in either state.
            Icon = "";
            IconBackup = Icon;
        }

        /// <summary>
        /// Unlike MenuToolItem, setting Activo here only stores the flag and changes no other item.
        /// </summary>
        public Boolean Activo
        {
            set
            {
                pushed = value;
            }
            get
            {
                return pushed;
            }
        }

        public void setInactivo(Boolean _inactivo)
        {
            IsEnabled = !_inactivo;
            Icon = IsEnabled ? IconBackup : IconDisabled;
        }

        /// <summary>
        /// Derives the disabled icon by appending "_dis", so setIcon("alarms") gives IconDisabled
        /// "alarms_dis".
        /// </summary>
        internal void setIcon(string _icon)
        {
            Icon = _icon;
            IconBackup = _icon;
            IconDisabled = _icon + "_dis";
        }
	}

    public class MenuToolItem : ToolbarItem, IToolbarElement
    {
        Boolean pushed;
        private String defaultText = "Actions...";
        protected FileImageSource IconBackup;
        public FileImageSource IconDisabled;

        public MenuToolItem()
        {
            Icon = "";
            IconBackup = Icon;

        }

        public Boolean Activo
        {
            set
            {
                pushed = value;
                setEnabledTooBarItems(pushed);
            }
            get
            {
                return pushed;
            }
        }
        /// <summary>
        /// Acts only when the parent is a Page. Every other toolbar item on that page that
        /// implements IToolbarElement, skipping this one by Id, gets setInactivo(pushed). Plain
        /// ToolbarItems are left untouched.
        /// </summary>
        protected void setEnabledTooBarItems(bool pushed)
        {
            Element p = this.Parent;
            if (!(p is IList<ToolbarItem>))
            {
                if (p is Page)
                {
                    foreach (ToolbarItem i in ((Page) p).ToolbarItems)
                    {
                        if ((i is IToolbarElement) && (i.Id != this.Id))
                        {
                            (i as IToolbarElement).setInactivo(pushed);
                        }
                    }
                }
            }
        }

        public void setInactivo(Boolean _inactivo)
        {
            IsEnabled = !_inactivo;
            Icon = IsEnabled ? IconBackup : IconDisabled;
        }
        /// <summary>
        /// Clicked is raised only while the item is enabled, so a disabled item ignores taps.
        /// </summary>
        protected override void OnClicked()
        {
            if (IsEnabled)
            {
                base.OnClicked();
            }
        }

        internal void setText(string v)
        {
            defaultText = v;
            Text = defaultText;

        }

        internal void setIcon(string _icon)
        {
            Icon = _icon;
            IconBackup = _icon;
            IconDisabled =  _icon + "_dis";
        }
    }
}
