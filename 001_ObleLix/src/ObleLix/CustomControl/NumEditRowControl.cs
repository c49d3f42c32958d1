/*
 * A labelled numeric row, built once in the constructor as a two-column grid with the caption in
 * column 0 and the field in column 1; the setters then change the caption, its font, the column
 * split or the field's value.
 */
using ObleLix.clases.Utils;
using Xamarin.Forms;

namespace ObleLix.CustomControl
{
    /// <summary>
    /// One row: a caption on the left and a numeric field (SELLEZONumEdit) on the right. ReadOnly
    /// makes the field read-only and not activatable; clearing it lets the field be edited again.
    /// </summary>
    public class NumEditRowControl : Grid
    {
        private Label label;
        private SELLEZONumEdit control;

        public NumEditRowControl()
        {
            ColumnSpacing = 3;
            Padding = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // Both columns start at one star, so caption and field share the width equally until
            // setColumnsWeights changes it.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            label = new Label { VerticalTextAlignment = TextAlignment.Center };
            control = SELLEZONumEdit.Factory("000", 16, Color.Black);
            Children.Add(label, 0, 0);
            Children.Add(control, 1, 0);
        }

        public Label getLabel() { return label; }

        public SELLEZONumEdit getControl() { return control; }

        public void setLabel(string _label)
        {
            label.Text = _label;
        }

        public void setLabelSize(int _size)
        {
            // The size goes through FontUtils.getRelativeFontSize, as the app's button font sizes
            // do, rather than being used as is.
            label.FontSize = FontUtils.getRelativeFontSize(_size);
        }

        /// <summary>
        /// The weights are star proportions: (2, 1) gives the caption two thirds of the row and the
        /// field one third.
        /// </summary>
        public void setColumnsWeights(int left, int right)
        {
            ColumnDefinitions[0].Width = new GridLength(left, GridUnitType.Star);
            ColumnDefinitions[1].Width = new GridLength(right, GridUnitType.Star);
        }

        public void setValue(double _value)
        {
            control.SetValor(_value);
        }

        /// <summary>
        /// Write-only, so the row cannot report whether its field is read-only.
        /// </summary>
        public bool ReadOnly
        {
            set { control.setReadOnly(value); }
        }
    }
}
