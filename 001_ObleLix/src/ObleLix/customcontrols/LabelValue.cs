using ObleLix.clases.Utils;
using Xamarin.Forms;

namespace ObleLix.customcontrols
{
    /// <summary>
    /// A header text and its value side by side (two columns weighted by setColumnWidth), or one
    /// over the other after setVerticalMode.
    /// </summary>
    public class LabelValue : Grid
    {
        Label header;
        Label value;

        public LabelValue()
        {
            header = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            value = new Label { VerticalOptions = LayoutOptions.Center };
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Children.Add(header, 0, 0);
            Children.Add(value, 1, 0);
        }

        internal void setVerticalMode()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(header, 0, 0);
            Children.Add(value, 0, 1);
        }

        /// <summary>
        /// Star weights of the header and value columns; in vertical mode there are no columns to
        /// weight.
        /// </summary>
        internal void setColumnWidth(double _header, double _value)
        {
            if (ColumnDefinitions.Count == 2)
            {
                ColumnDefinitions[0].Width = new GridLength(_header, GridUnitType.Star);
                ColumnDefinitions[1].Width = new GridLength(_value, GridUnitType.Star);
            }
        }

        internal void setFontSize(int _size)
        {
            header.FontSize = FontUtils.getRelativeFontSize(_size);
            value.FontSize = FontUtils.getRelativeFontSize(_size);
        }

        internal void setHeaderText(string _text)
        {
            header.Text = _text;
        }

        internal void setValueText(string _text)
        {
            value.Text = _text;
        }
    }
}
