using System.Linq;
using ObleLix.clases.Utils;
using ObleLix.Controles;
using LANDABEX.clases.Traduccion;
using Xamarin.Forms;

namespace ObleLix.Forms
{
    /// <summary>
    /// Page with a close button at the bottom. gridbase is the outer grid (floating menus and
    /// pop-ups go there); gridInternal holds the content grid in row 0 and the button bar in row 1.
    /// The constructor calls CreateBaseControls, CreateGrid, AddControls2Grid and AddNewMenus in
    /// that order, so overrides run before the derived constructor body.
    /// </summary>
    public class FormCloseBase : BaseContentPage
    {
        public delegate void EventFormClosed();
        public event EventFormClosed FireFormClosed;
        public event EventFormClosed FireEventClosingPage;
        public event EventFormClosed FirePushedAcceptButton;

        protected Grid gridbase;
        protected Grid gridInternal;
        protected Grid grid;
        internal SELLEZOButton bacept;
        protected StackLayout slButtons;

        public FormCloseBase()
        {
            gridbase = new Grid { Padding = 0, RowSpacing = 0, ColumnSpacing = 0 };
            gridInternal = new Grid { Padding = 2 };
            gridInternal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(UIConstant.GRIDINTENAL_FORM_BASE_0, GridUnitType.Star) });
            gridInternal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(UIConstant.GRIDINTENAL_FORM_BASE_1, GridUnitType.Star) });
            // One column, so a side menu laid over the whole of gridInternal has a span to take.
            gridInternal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridbase.Children.Add(gridInternal, 0, 0);

            CreateBaseControls();
            grid = CreateGrid();
            AddControls2Grid();

            bacept = SELLEZOButton.Factory(translate.getClose(), FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1), idBig: false);
            bacept.Clicked += Bacept_Clicked;
            slButtons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            slButtons.Children.Add(bacept);
            gridInternal.Children.Add(slButtons, 0, 1);

            AddNewMenus();

            EncoderContainer = gridbase;
            Content = gridbase;
        }

        /// <summary>
        /// Creates the content grid and puts it in row 0 of gridInternal.
        /// </summary>
        protected virtual Grid CreateGrid()
        {
            grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            gridInternal.Children.Add(grid, 0, 0);
            return grid;
        }

        protected virtual void CreateBaseControls()
        {
        }

        protected virtual void AddControls2Grid()
        {
        }

        protected virtual void AddNewMenus()
        {
        }

        /// <summary>
        /// Puts the page's texts in the current language; a page calls it when it is built.
        /// </summary>
        public virtual void Cargar_cadenas()
        {
        }

        /// <summary>
        /// The page is told it is closing before it leaves the stack, and closed after.
        /// </summary>
        private async void Bacept_Clicked(object sender, System.EventArgs e)
        {
            closed = true;
            FirePushedAcceptButton?.Invoke();
            FireEventClosingPage?.Invoke();
            await Navigation.PopAsync();
            FireFormClosed?.Invoke();
        }

        bool closed;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            closed = false;
        }

        /// <summary>
        /// Home pops the page to the root without its Close button: once it is off the stacks,
        /// it is told and closed all the same.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            INavigation nav = LANDABEX.App.Instance.MDPage.Navigation;
            if (!closed && !nav.NavigationStack.Contains(this) && !nav.ModalStack.Contains(this))
            {
                closed = true;
                FireEventClosingPage?.Invoke();
                FireFormClosed?.Invoke();
            }
        }
    }
}
