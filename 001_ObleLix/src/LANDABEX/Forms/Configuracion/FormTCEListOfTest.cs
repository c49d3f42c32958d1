/*
 * Builds the page that lists the TCE tests, with a column of action buttons on the left and the
 * list on the right. The constructor creates the layout grid before setControl fills it, since
 * setControl adds its views to gridpage. The ON/OFF button opens the TCE settings pop-up through
 * the TCE controller. The DEBUG button calls the test-management controller's debug method with 0,
 * and failures show as a toast or an alert.
 */
using ObleLix.Forms.Dialogs;
using ObleLix.Controles;
using ObleLix.Forms;
using static ObleLix.MVC;
using Seltetec.clases;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LANDABEX.Forms.Configuracion
{
    /// <summary>
    /// Formulario de pagina TCE Listado de Test.
    /// En la clase superior se crea una grilla con 3 columnas y se asigna en la grilla.
    /// - 1ra columna menu.
    /// - 3ra columna Listado de Test
    /// </summary>
    class FormTCEListOfTest : FormCloseBase
    {
        internal ListView listofTestTCE;
        internal Grid gridpage;
        internal SELLEZOButton bDelete;
        internal SELLEZOButton bLoad;
        internal SELLEZOButton bONOff;
        internal SELLEZOButton bDEBUG;

        internal FormTCEListOfTest()
        {

            Grid grilladatos = createGRid();
            grid.Children.Add(grilladatos, 0, 0);
            setTitle($"{clases.Traduccion.translate.get(524)}.");
            setControl();
            bacept.Text = clases.Traduccion.translate.getClose();
        }

        protected void setControl()
        {
            // An existing list is reused if setControl runs again, but the buttons and stacks are
            // built anew each time.
            if (listofTestTCE == null)
                CreateListOfTest();

            StackLayout salida = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 20, 10, 20)
            };

            bLoad = new SELLEZOButton() { Text = clases.Traduccion.translate.get(525) };
            bDelete = new SELLEZOButton() { Text = clases.Traduccion.translate.get(526) };
            bDEBUG = new SELLEZOButton() { Text = "DEBUG" };
            bDelete.setMainColor(Color.DarkRed);
            // Load and delete start disabled; setAcceptEnabled does not touch them, so other code
            // must set them through these internal fields.
            bLoad.IsEnabled = false;
            bDelete.IsEnabled = false;

            salida.Children.Add(bLoad);
            salida.Children.Add(bDelete);
            salida.Children.Add(bDEBUG);

            #region TCE ON/Off
            var linea = new BoxView() { Color = Color.DimGray, HeightRequest = 1 };
            salida.Children.Add(linea);
          
            bONOff = new SELLEZOButton()
            { 
                Text = "CYMEVIA-TCE ON/OFF" 
            };
            // Puts the ON/OFF button in its own padded horizontal stack below the separator line.
            StackLayout general = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 20, 10, 20)
            };

            general.Children.Add(bONOff);
            salida.Children.Add(general);
            bONOff.Clicked += BONOff_Clicked;
            #endregion

            StackLayout izquierda = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            Label titulo = new Label
            {
                Text = $"{clases.Traduccion.translate.get(527)}:",
                TextColor = Color.Blue,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center
            };

            izquierda.Children.Add(titulo);
            izquierda.Children.Add(listofTestTCE);

            // Column 2 gets the title and list and column 0 the buttons, leaving column 1 empty as
            // a gap.
            gridpage.Children.Add(izquierda, 2, 0);
            gridpage.Children.Add(salida, 0, 0);

            bDEBUG.Clicked += BDEBUG_Clicked;
        }

        private void BDEBUG_Clicked(object sender, EventArgs e)
        {
            FuncLoadTest();
        }

        /// <summary>
        /// Any exception from the controller call is caught, its message shown in an alert, and
        /// then logged; being async void, it returns nothing for BDEBUG_Clicked to await.
        /// </summary>
        private async void FuncLoadTest()
        {
            try
            {
                controladorManagementTestTCE.FuncRecibirTestSeleccionadoDEBUG(0);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(clases.Traduccion.translate.getError(), ex.Message, clases.Traduccion.translate.getOk());
                CyreTo.TraceLog.Write(ex);
            }
        }

        private void BONOff_Clicked(object sender, EventArgs e)
        {
            setTCESettings();
        }

        internal async void setTCESettings()
        {
            // The loading toast goes up first and is hidden at the end whether or not an error is
            // reported; on error, the error toast is awaited before Hide runs.
            await ToastDlg.ShowLoading();
            Error err = controladorTCE.ShowPOPSettings(gridbase);
            // HasError on the returned object decides whether its error text is shown.
            if (err.HasError)
                await ToastDlg.Show(err.getError(), true);
            
            ToastDlg.Hide();
        }

        /// <summary>
        /// Crea el listado de los Test.
        /// </summary>
        protected void CreateListOfTest()
        {
            listofTestTCE = new ListView();
            // The controller's ListOfTEst collection is used directly as the source, so this list
            // shows the same objects the controller holds.
            listofTestTCE.ItemsSource = controladorTCE.settingValues.ListOfTEst;
            listofTestTCE.SeparatorVisibility = SeparatorVisibility.Default;
            // Colours are set on the template, so every cell it creates gets black text and maroon
            // detail.
            listofTestTCE.ItemTemplate = new DataTemplate(typeof(SELLEZOFontSizeImageCell));
            listofTestTCE.ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            listofTestTCE.ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Maroon);
        }

        /// <summary>
        /// Crea la grilla que esta en la pagina.
        /// </summary>
        /// <returns></returns>
        private Grid createGRid()
        {
            #region Datos
            gridpage = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = (double)5
            };

            // Widths 1 : 0.2 : 1 sum to 2.2, giving buttons and list about 45% each and the gap
            // about 9%.
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.2, GridUnitType.Star) });
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpage.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            #endregion

            return gridpage;
        }

        /// <summary>
        /// Setea si el boton de Acepatr debe estar activo o no dependiendo del flag.
        /// </summary>
        /// <param name="_enabled"></param>
        internal void setAcceptEnabled(bool _enabled)
        {
            // Only the inherited accept button is switched, which the constructor relabelled to
            // the close text.
            bacept.IsEnabled = _enabled;
        }
    }
}
