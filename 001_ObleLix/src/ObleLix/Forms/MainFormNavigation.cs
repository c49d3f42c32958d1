/*
 * Roots the main form in a navigation page whose bar carries home, connectivity and alarm items,
 * and moves pages off the app's navigation stacks. The home item pops every modal page and returns
 * to the root page, unless StatusLANDABEX.CloseWindowLocked is set, in which case it shows a
 * warning instead. popPage removes a given page by searching the modal and navigation stacks for
 * the page or its parent.
 */
using System;
using System.Collections.Generic;
using ObleLix.clases;
using static ObleLix.MVC;
using Xamarin.Forms;

namespace ObleLix.Forms
{

	public class MainFormNavigation : Navigators.NavigationBase
	{
        public ToolbarItem itenConexion;
        public MenuToolItem itemAlarm;

        /// <summary>
        /// The base constructor has already called the overridden createItems, so itenHome,
        /// itenConexion and itemAlarm exist before this body subscribes to itenHome.Clicked.
        /// </summary>
        public MainFormNavigation(LANDABEX.MainForm _mainform) : base(_mainform)
        {
            this.form = _mainform;
            _mainform.setTitle("Main screen");
            Title = string.Format("{0}. ", StatusLANDABEX.DEVICE_APP_NAME_NICE);

            NavigationPage.SetHasBackButton(this, false);

            itenHome.Clicked += ItenHome_Clicked;
        }

        public LANDABEX.MainForm MainForm()
        {
            return form as LANDABEX.MainForm;
        }

        protected override void createItems()
        {
            // Base items come first, so the bar order is home, connectivity, alarm.
            base.createItems();
            this.itenConexion = new ToolbarItem();
            this.itenConexion.Icon = "conectivityOFF";
            itemAlarm = new MenuToolItem();
            itemAlarm.setIcon("alarms_dis");
            ToolbarItems.Add(itenConexion);
            ToolbarItems.Add(itemAlarm);
        }

        protected async void ItenHome_Clicked(object sender, EventArgs e)
        {
            if (StatusLANDABEX.CloseWindowLocked == false)
            {
                // Count is re-read after each awaited pop, so the loop ends once the modal stack
                // is empty. PopToRootAsync then runs only when more than the root page is on the
                // navigation stack.
                while (LANDABEX.App.Instance.MDPage.Navigation.ModalStack.Count > 0)
                {
                    await LANDABEX.App.Instance.MDPage.Navigation.PopModalAsync();
                }
                if (LANDABEX.App.Instance.MDPage.Navigation.NavigationStack.Count > 1)
                {
                    await LANDABEX.App.Instance.MDPage.Navigation.PopToRootAsync();
                }
            }
            else
            {
                await LANDABEX.App.Instance.MDPage.DisplayAlert("WARNING", "There are processes running. Close this window is locked.", "Close");
            }

        }

        internal void setConnection(bool on)
        {
            this.itenConexion.Icon = on ? "conectivityON" : "conectivityOFF";
        }

        /// <summary>
        /// Both branches set IsAlarmActive; hiding also clears controladorAlarm.
        /// </summary>
        internal void setAlarmIconVisible(bool _visible)
        {
            if (_visible)
            {
                controladorAlarm.IsAlarmActive = _visible;
            }
            else
            {
                controladorAlarm.IsAlarmActive = _visible;
                controladorAlarm.Clear();
            }
        }

        internal void updateAlarm(bool _enabled)
        {
            // The icon change is posted to the main thread, so this method can be called from any
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                itemAlarm.setIcon(_enabled ? "alarms_on" : "alarms_dis");
            });
        }

        /// <summary>
        /// Checks run in this order: the page's parent in the modal stack, the page in the
        /// navigation stack, the page in the modal stack, then the parent in the navigation stack.
        /// The second check runs whatever the first found, so one call can pop both a modal page
        /// and a pushed page. The last two checks run only if nothing was popped. _page.Parent must
        /// be set, since its Id is read first.
        /// </summary>
        internal async void popPage(Page _page)
        {
            IReadOnlyList<Page> currentStack = LANDABEX.App.Instance.MDPage.Navigation.NavigationStack;
            Boolean art = false;
            if (!art)
            {
                var MStack = LANDABEX.App.Instance.MDPage.Navigation.ModalStack;
                for (int nPage = 0; nPage < MStack.Count; nPage++)
                {
                    if (MStack[nPage].Id == _page.Parent.Id)
                    {
                        await LANDABEX.App.Instance.FormNavigator.Navigation.PopModalAsync();
                        art = true;
                        break;
                    }
                }
            }
            for (int npage = 0; npage < currentStack.Count; npage++)
            {
                if (currentStack[npage].Id == _page.Id)
                {
                    await LANDABEX.App.Instance.FormNavigator.Navigation.PopAsync();
                    art = true;
                    break;
                }
            }
            if (!art)
            {
                var MStack = LANDABEX.App.Instance.MDPage.Navigation.ModalStack;
                for (int nPage = 0; nPage < MStack.Count; nPage++)
                {
                    if (MStack[nPage].Id == _page.Id)
                    {
                        await LANDABEX.App.Instance.FormNavigator.Navigation.PopModalAsync();
                        art = true;
                        break;
                    }
                }
            }
            if (!art)
            {
                for (int npage = 0; npage < currentStack.Count; npage++)
                {
                    if (currentStack[npage].Id == _page.Parent.Id)
                    {
                        await LANDABEX.App.Instance.FormNavigator.Navigation.PopAsync();
                        art = true;
                        break;
                    }
                }
            }
        }
    }
}
