using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// The picture-and-legend panel of a page's content column (the maintenance screen): the same
    /// logo and four text lines as FormGraphicAndLegend, laid out to fill the column.
    /// </summary>
    public class FormGraphicAndLegendOneLabel : FormGraphicAndLegend
    {
        public FormGraphicAndLegendOneLabel() : base()
        {
        }

        /// <summary>
        /// Puts the text under the picture and lets the panel take the whole cell of its grid.
        /// </summary>
        internal void ReDimGrid()
        {
            Orientation = StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        internal void setFontFamily3(string _fontFamily)
        {
            linea3.FontFamily = _fontFamily;
        }
    }
}
