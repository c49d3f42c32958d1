/*
 * Navigation page that wraps a form, replaces its title with a horizontal blue bar that AddToBar
 * fills, and adds a home toolbar item. ShowNoModal pushes a page onto this navigator, and
 * ShowModal pushes it modally inside its own SELLEZONavigationModalBase. The constructor calls the
 * virtual createItems after building the bar, so an override runs before the subclass's own
 * constructor body and must not rely on state that body sets.
 */
using System;
using System.Threading.Tasks;
using ObleLix.Controles;
using Xamarin.Forms;

namespace ObleLix.Forms.Navigators
{
    public class NavigationBase : NavigationPage
    {
        public ToolbarItem itenHome;
        protected Page form;
        
        private StackLayout slBar;

        public SELLEZOButton bhome;



        public NavigationBase(Page _form) : base(_form)
        {
            this.form = _form;

            CreateViewForBar();
            createItems();
        }


        private void createButtons()
        {

            bhome = SELLEZOButton.Factory("", 8, "home", true, 0);
            bhome.CornerRadius = 5;
            this.slBar.Children.Add(bhome);

        }

        private void CreateViewForBar()
        {

            this.slBar = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BackgroundColor = Color.Blue, HeightRequest=24, WidthRequest=100  };

            NavigationPage.SetTitleView(this, slBar);
        }
        protected void AddToBar(View _view)
        {
            this.slBar.Children.Add(_view);
        }

        /// <summary>
        /// index follows StackLayout Children.Insert, so 0 puts the view before the existing ones.
        /// </summary>
        protected void AddToBar(int index, View _view)
        {
            this.slBar.Children.Insert(index, _view);
        }

        public Page Form()
        {
            return form;
        }
        public NavigationPage getNavigator()
        {
            return this;
        }
         
        protected virtual void createItems()
        {
            this.itenHome = new ToolbarItem();
            this.itenHome.Icon = "home";
            ToolbarItems.Add(itenHome);
        }

        internal async Task ShowNoModal(Page _page, Boolean _showbackbutton)
        {
            // The back button is hidden on the pushed page when _showbackbutton is false; when it
            // is true, this navigator's icon is also set to "arrowleft".
            if (!_showbackbutton)
            {
                NavigationPage.SetHasBackButton(_page, false);
            }
            else
            {
                this.IconImageSource = "arrowleft";
                NavigationPage.SetHasBackButton(_page, true);
            }
            await Navigation.PushAsync(_page);
        }

        internal async Task ShowModal(Page _page, Boolean _showbackbutton)
        {
            if (!_showbackbutton)
            {
                NavigationPage.SetHasBackButton(_page, false);
            }
            // Each modal page is wrapped in its own SELLEZONavigationModalBase, giving it a bar
            // with a home item.
            await Navigation.PushModalAsync(new SELLEZONavigationModalBase(_page));
        }
    }

}
