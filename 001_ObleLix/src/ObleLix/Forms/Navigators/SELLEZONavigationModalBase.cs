/*
 * Navigation page that hosts one modal page with a lavender bar, no back button, and a home item
 * that closes pages.
 */
using System;
using Xamarin.Forms;

namespace ObleLix.Forms.Navigators
{
	public class SELLEZONavigationModalBase:NavigationPage
	{
		public ToolbarItem itenHome;

		public SELLEZONavigationModalBase(Page _page):base(_page)
		{
            // The back button is hidden on this wrapper itself, not on the wrapped page.
            NavigationPage.SetHasBackButton(this, false);
            BarBackgroundColor = Color.Lavender;
            BarTextColor = Color.Black;
            Appearing += NavigationModalPage_Appearing;
            createItems();
		}

        protected virtual void createItems()
        {
            this.itenHome = new ToolbarItem();
            this.itenHome.Icon = "home";
            this.itenHome.Clicked += CloseAllpages;
            ToolbarItems.Add(itenHome);
        }

        /// <summary>
        /// Issues one PopModalAsync per page in the modal stack and one PopAsync per page in the
        /// navigation stack, without awaiting any of them.
        /// </summary>
        void CloseAllpages(object sender, EventArgs e)
        {
            foreach (Page i in LANDABEX.App.Instance.MDPage.Navigation.ModalStack)
            {
                LANDABEX.App.Instance.MDPage.Navigation.PopModalAsync();
            }
            foreach (Page i in LANDABEX.App.Instance.MDPage.Navigation.NavigationStack)
            {
                LANDABEX.App.Instance.MDPage.Navigation.PopAsync();
            }

        }
        private void NavigationModalPage_Appearing(object sender, EventArgs e)
        {
        }
  
    
    }
}
