/*
 * Lists loaded tests in a header-plus-list page and turns button presses into events that carry
 * the chosen row's list index and its `sector` object. The two `setTestList` overloads fill the
 * list, either from a controller's loaded tests or from stored `Test` records. Selecting a row
 * enables the row-specific buttons. Each button handler then raises `FireEventLoadTest`,
 * `FireEventShowTest`, `FireEventDeleteTest` or `FireEventSelectedTest` for the subscribers to act
 * on. `setDeleteButtonVisible` switches between a delete mode and an import mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ObleLix.clases;
using ObleLix.Controles;
using ObleLix.Forms;
using static ObleLix.MVC;
using ObleLix.Forms.MessageShow;
using CyreTo;
using Seltetec.Componentes;
using DBManager.classes.Modelos;
using LANDABEX;
using LANDABEX.clases.Traduccion;
using LANDABEX.Controladores.Test;
using VBDataStruct;
using static VBDataStruct.HAD_CON_GEN;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static LANDABEX.Forms.showTest.FormLoadedtestList;
using LANDABEX.classes.IOChannel;

namespace LANDABEX.Forms.showTest
{
    /// <summary>
    /// Form whose buttons report work to subscribers through events; it never loads, deletes or
    /// imports tests itself.
    /// </summary>
    public class FormLoadedtestList : FormCloseBase
    {
        internal Label Header;
        internal SELLEZOButton bDelete;
        internal SELLEZOButton bSelect;
        internal SELLEZOButton bShow;
        internal SELLEZOButton bImportToDB;
        internal SELLEZOButton bImportSelectedToDB;
        internal LoadedTestList listOfTest;

        //Event
        public delegate void EventSelectedTest(int index, object sector_);

        /// <summary>
        /// Raised once per test to import, by both the import-selected and the import-all buttons.
        /// </summary>
        public event EventSelectedTest FireEventSelectedTest;
        public event EventSelectedTest FireEventLoadTest;
        public event EventSelectedTest FireEventDeleteTest;
        public event EventSelectedTest FireEventShowTest;
        //

        public FormLoadedtestList()
        {
            // `Cargar_cadenas` calls `setTitle` again straight afterwards, so its title replaces
            // this one.
            setTitle(translate.get(58) + ":");
            Cargar_cadenas();
            //añadimos props.
            setDeleteButtonVisible(true);
        }

        /// <summary>
        /// Delete and the two import buttons are never shown together: passing true shows Delete
        /// and hides both imports, and false does the reverse.
        /// </summary>
        public void setDeleteButtonVisible(bool _visible)
        {
            bDelete.IsVisible = _visible;
            bImportToDB.IsVisible = !_visible;
            bImportSelectedToDB.IsVisible = !_visible;
        }

        public override void Cargar_cadenas()
        {
            setTitle(controladorTraduccion.get(5));
            bacept.Text = translate.getClose();
        }

        /// <summary>
        /// Two star rows sized 1:10, so the header gets 1/11 of the height and the list 10/11;
        /// padding is 20 left and right, 2 top and bottom.
        /// </summary>
        protected override Grid CreateGrid()
        {
            base.CreateGrid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Padding = new Thickness(20, 2);
            return grid;
        }

        protected override void AddControls2Grid()
        {
            Header = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Maroon
            };

            listOfTest = new LoadedTestList();
            listOfTest.RowHeight = 60;
            listOfTest.HasUnevenRows = false;
            listOfTest.ItemSelected += ListOfTest_ItemSelected;

            // The buttons that act on one row start disabled and are enabled in
            // `ListOfTest_ItemSelected`; Import all is enabled by `setTestList`.
            bDelete = SELLEZOButton.Factory("Delete", 20, idBig: false);
            bDelete.setMainColor(Color.DarkRed);
            bDelete.WidthRequest = 150;

            bSelect = SELLEZOButton.Factory("Load", 20, idBig: false);
            bSelect.WidthRequest = 150;

            bShow = SELLEZOButton.Factory("Show", 20, idBig: false);
            bShow.WidthRequest = 150;

            bImportToDB = SELLEZOButton.Factory("Import all", 20, idBig: false);
            bImportToDB.WidthRequest = 250;

            bImportSelectedToDB = SELLEZOButton.Factory("Import selected", 20, idBig: false);
            bImportSelectedToDB.WidthRequest = 250;

            bDelete.Clicked += BDelete_Clicked;
            bSelect.Clicked += BSelect_Clicked;
            bShow.Clicked += BShow_Clicked;
            bImportToDB.Clicked += bImportToDB_Clicked;
            bImportSelectedToDB.Clicked += bImportSelected_clicked;

            bDelete.IsEnabled = false;
            bSelect.IsEnabled = false;
            bShow.IsEnabled = false;
            bImportSelectedToDB.IsEnabled = false;

            StackLayout panel_botones = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Margin = 2,
                Padding = 2
            };
            panel_botones.Children.Add(bSelect);
            panel_botones.Children.Add(bDelete);
            panel_botones.Children.Add(bShow);
            panel_botones.Children.Add(bImportSelectedToDB);
            panel_botones.Children.Add(bImportToDB);
            panel_botones.TranslationX = 10;

            // The button bar goes into the last row of `gridInternal`, not into `grid`, which
            // holds only the header and the list.
            gridInternal.Children.Add(panel_botones, 0, gridInternal.RowDefinitions.Count - 1);

            Header.Text = translate.get(57).ToUpper() + ":";
            grid.Children.Add(Header, 0, 0);
            grid.Children.Add(listOfTest, 0, 1);
		}

		/// <summary>
		/// The selected row is read before navigating, so the event still gets that row's index and
		/// sector after the page stack is popped to its root.
		/// </summary>
		private async void BShow_Clicked(object sender, EventArgs e)
        {
            if (listOfTest.SelectedItem != null)
            {
                var iten = listOfTest.SelectedItem as LoadedTestModel;
                await App.Instance.MDPage.Navigation.PopToRootAsync();
                ObleLix.Forms.MessageShow.MsgBox.MessageShow("Loading...", true);
                // The 500 ms delay runs on a worker thread so the "Loading..." message can appear
                // first. `BeginInvokeOnMainThread` only queues the handler, so the task ends, and
                // the message is hidden, without waiting for the handler to finish.
                await Task.Run(() =>
                {
                    Task.Delay(500).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        FireEventShowTest?.Invoke(listOfTest.List.IndexOf(iten), iten.sector);
                    });
                })
                ;
                ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
            }
        }
        /// <summary>
        /// The import event runs on a thread-pool thread, so its handlers run off the UI thread.
        /// The success alert is shown once they return.
        /// </summary>
        private async void bImportSelected_clicked(object sender, EventArgs e)
        {
            if (listOfTest.SelectedItem != null)
            {
                var iten = listOfTest.SelectedItem as LoadedTestModel;
                ObleLix.Forms.MessageShow.MsgBox.MessageShow("Importing...", true);
                await Task.Run(() =>
                {
                    FireEventSelectedTest?.Invoke(listOfTest.List.IndexOf(iten), iten.sector);
                });
                ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);

                await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, "Tests imported to database successfully!", translate.getClose());
            }
        }
        /// <summary>
        /// Raises the import event for every row in list order, passing the position as the index:
        /// with three rows, it fires for 0, 1 and 2. An empty list raises nothing but still shows
        /// the success alert.
        /// </summary>
        private async void bImportToDB_Clicked(object sender, EventArgs e)
        {
            ObleLix.Forms.MessageShow.MsgBox.MessageShow("Importing...", true);
            await Task.Run(() =>
            {
                for (int i = 0; i < listOfTest.List.Count; i++)
                {
                    var iten = listOfTest.List[i];
                    FireEventSelectedTest?.Invoke(i, iten.sector);
                }
            });
            ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
            await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, "Tests imported to database successfully!", translate.getClose());
        }

        /// <summary>
        /// `SelectedItemIndex` is -1 when nothing is selected. Load also needs a connected device,
        /// and Delete is enabled only while it is visible.
        /// </summary>
        private void ListOfTest_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            bSelect.IsEnabled = e.SelectedItemIndex > -1 && CYMEVIA700Core.Device.EstaConectado;
            bImportSelectedToDB.IsEnabled = e.SelectedItemIndex > -1;
            bShow.IsEnabled = e.SelectedItemIndex > -1;
            if (bDelete.IsVisible) bDelete.IsEnabled = e.SelectedItemIndex > -1;
            else bDelete.IsEnabled = false;
        }

        /// <summary>
        /// Returns to the root page first and then asks the subscribers to load the selected test.
        /// </summary>
        private async void BSelect_Clicked(object sender, EventArgs e)
        {
            if (listOfTest.SelectedItem != null)
            {
                var iten = listOfTest.SelectedItem as LoadedTestModel;
                await App.Instance.MDPage.Navigation.PopToRootAsync();
                FireEventLoadTest?.Invoke(listOfTest.List.IndexOf(iten), iten.sector);
            }
        }

        public void Close()
        {

        }

        /// <summary>
        /// After the user confirms, the delete event runs on a worker thread. The index comes from
        /// `IndexOf` before the row is removed, so it is the row's position before deletion.
        /// </summary>
        private async void BDelete_Clicked(object sender, EventArgs e)
        {
            if (listOfTest.SelectedItem != null)
            {
                bool result = await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, translate.get(529), translate.getYes(), translate.getNo());
                if (result)
                {
                    var iten = listOfTest.SelectedItem as LoadedTestModel;
                    await Task.Run(() =>
                    {
                        FireEventDeleteTest?.Invoke(listOfTest.List.IndexOf(iten), iten.sector);
                    });
                    // Runs after the await, back on the calling context. Removing the item from
                    // the observable collection drops its row from the list.
                    listOfTest.List.Remove(iten);

                    await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, "Test deleted.", translate.getClose());
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, "No test selected!.", translate.getClose());
            }
            // The selection is cleared whatever the outcome, so the next delete needs a fresh
            // selection.
            listOfTest.SelectedItem = null;
            bDelete.IsEnabled = false;
        }

        /// <summary>
        /// Appends one row per test in `ListaEnsayos` without clearing earlier rows, so calling it
        /// twice lists the tests twice. The title shows only the file name of the source path.
        /// </summary>
        internal void setTestList(ControladorTest test)
        {
            setTitle(translate.get(57) + ": " + Path.GetFileName(test.iochannel.File_ebd.filepath));
            foreach (var en in test.ListaEnsayos)
            {//Tests
                var sector = en.SectorviewerOwner;
                LoadedTestModel tt = new LoadedTestModel();
                // Station and circuit names are joined with CR LF so they show on two lines in the
                // row's name column.
                tt.Name = sector.TagEnsayo.NombreEstacion + "\r\n" + sector.TagEnsayo.NombreCircuito;
                tt.Img = "file";
                tt.Description = sector.TagEnsayo.OperacionName(ref sector.TagEnsayo.Operacion);
                tt.text2 = sector.TagEnsayo.Fabricante;
                tt.text4 = sector.TagEnsayo.Hora;
                tt.text3 = sector.TagEnsayo.Fecha;
                tt.sector = sector;
                this.listOfTest.Add(tt);
            }
            // Import all is enabled only when the list holds at least one row, counting rows added
            // by earlier calls.
            bImportToDB.IsEnabled = this.listOfTest.List.Count > 0;
        }

        /// <summary>
        /// Builds rows from stored records. It does not set `Description`, so the maroon detail
        /// column stays empty. It also leaves Import all as it was.
        /// </summary>
        internal void setTestList(Test[] tests)
        {
            setTitle(translate.get(57) + ": " + controladorDB.BD.NombreBDOnlyName);
            foreach (var en in tests)
            {//Tests
                LoadedTestModel tt = new LoadedTestModel();
                tt.Name = en.NombreEstacion + " --- " + en.NombreCircuito + "\r\n" + en.ID_Operador;
                tt.Img = "save";
                byte op = (byte)en.Operacion;
                // `TypeTest` 0 is shown as TIME followed by the operation name; any other value is
                // shown as RESISTANCE alone.
                var ttest = en.TypeTest == 0 ? "TIME" : "RESISTANCE";
                if (en.TypeTest == 0)
                {
                    var t = new Ensayos_Comprimidos();
                    tt.text2 = ttest + " -- " + t.OperacionNameByIndexZero(ref op);
                }
                else
                {
                    tt.text2 = ttest ?? "";
                }
                tt.text4 = en.Date.ToShortTimeString();
                tt.text3 = en.Date.ToShortDateString();
                // Here `sector` holds the `Test` record itself, not a sector viewer, so
                // subscribers get a different object type from each overload.
                tt.sector = en;
                this.listOfTest.Add(tt);
            }
        }
    }
}
