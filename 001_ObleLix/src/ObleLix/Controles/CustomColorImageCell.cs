using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// Image cell of the app's lists with the colour its row takes while selected.
    /// </summary>
    public class CustomColorImageCell : ImageCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CustomColorImageCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
