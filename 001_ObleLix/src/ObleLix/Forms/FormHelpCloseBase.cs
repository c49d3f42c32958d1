using Xamarin.Forms;

namespace ObleLix.Forms
{
    /// <summary>
    /// Close page with a column of buttons (slbase) at the left of the content grid; Addbutton
    /// puts a view at the end of that column.
    /// </summary>
    public class FormHelpCloseBase : FormCloseBase
    {
        // Made before the base constructor runs its overridable steps, which subclasses replace.
        protected StackLayout slbase = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };

        public FormHelpCloseBase() : base()
        {
        }

        protected override Grid CreateGrid()
        {
            grid = base.CreateGrid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            return grid;
        }

        protected override void AddControls2Grid()
        {
            grid.Children.Add(slbase, 0, 0);
        }

        protected void Addbutton(View _view)
        {
            slbase.Children.Add(_view);
        }

        /// <summary>
        /// Keeps what the page's controls hold; a page with nothing to keep leaves it empty.
        /// </summary>
        public virtual void SaveData()
        {
        }
    }
}
