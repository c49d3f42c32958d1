using ObleLix.Controles;
using ObleLix.Forms;
using static ObleLix.MVC;
using LANDABEX.Controles.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LANDABEX.Forms.Configuracion
{
    /// <summary>
    /// Formulario de pagina TCE Configuraciones.
    /// En la clase superior se crea una grilla con 3 columnas y se asigna en la grilla.
    /// - 1ra columna Configuraciones.
    /// - 3ra columna Listado de Test
    /// </summary>
    class FormSettingTCE : FormCloseAceptBase
    {
        internal ctrlSettingTCE settingTCE;
        internal ListView listofTestTCE;
        internal Grid gridpage;

        /// <summary>
        /// The constructor only builds the grid. setControl must be called afterwards to place the
        /// settings control and the test list.
        /// </summary>
        internal FormSettingTCE()
        {
            Grid grilladatos = createGRid();
            grid.Children.Add(grilladatos, 0, 0);
            setTitle("CYMEVIA-TCE Parameters.");
        }

        /// <summary>
        /// A null settings control is accepted and leaves column 0 empty. The test list goes in
        /// column 2 either way.
        /// </summary>
        internal void setControl(ctrlSettingTCE _settingTCE)
        {
            settingTCE = _settingTCE;
            if (settingTCE != null)
                gridpage.Children.Add(settingTCE, 0, 0);

            // The ListView is created only on first use and then reused.
            if (listofTestTCE == null)
                CreateListOfTest();

            StackLayout izquierda = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            Label titulo = new Label
            {
                Text = "Test list",
                TextColor = Color.Blue,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 30,
                BackgroundColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };

            izquierda.Children.Add(titulo);
            izquierda.Children.Add(listofTestTCE);

            gridpage.Children.Add(izquierda, 2, 0);
        }

        /// <summary>
        /// Crea el listado de los Test.
        /// </summary>
        protected void CreateListOfTest()
        {
            listofTestTCE = new ListView();
            // This binds to the same settingValues.ListOfTEst collection as FormTCEListOfTest, so
            // both pages show the same tests.
            listofTestTCE.ItemsSource = controladorTCE.settingValues.ListOfTEst;
            listofTestTCE.SeparatorVisibility = SeparatorVisibility.Default;
            listofTestTCE.ItemTemplate = new DataTemplate(typeof(SELLEZOFontSizeImageCell));
            // Template values apply to every generated cell: black text, maroon detail.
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
            // The padding here is 1, smaller than the 5 used by FormTCEListOfTest.
            gridpage = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = (double)1
            };

            // With weights 1 : 0.2 : 0.8 the total is 2. Settings take 50%, the gap 10% and the
            // test list 40%.
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.2, GridUnitType.Star) });
            gridpage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.8, GridUnitType.Star) });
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
            // Only the accept button of the base form is affected.
            bacept.IsEnabled = _enabled;
        }
    }
}
