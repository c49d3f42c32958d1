using System;
using System.Collections.Generic;
using ObleLix.clases.Utils;
using Xamarin.Forms;

namespace ObleLix.CustomControl
{
    /// <summary>
    /// A row of segments of which one is selected (SelectedSegment, -1 while none is). A touch on a
    /// segment selects it and raises SelectedSegmentChanged with its index; set() selects from code
    /// without raising it. As in a tinted segment bar, an unselected segment shows its text in
    /// TintColor over the control's background (framed in TintColor when IsBorderedColor), and the
    /// selected one is filled with SelectedColor (TintColor unless set) under TintTextColor text.
    /// </summary>
    public class SegmentControl : Grid
    {
        public event EventHandler<int> SelectedSegmentChanged;

        private readonly List<Button> segmentos = new List<Button>();
        private int selectedSegment = -1;
        private double labelSize = FontUtils.getRelativeFontSize(14);
        private Color tintColor = Color.DarkCyan, tintTextColor = Color.White;
        private Color? selectedColor;
        private bool isBorderedColor;

        public SegmentControl()
        {
            ColumnSpacing = 1;
            Padding = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        public Color TintColor { get { return tintColor; } set { tintColor = value; Pintar(); } }
        public Color TintTextColor { get { return tintTextColor; } set { tintTextColor = value; Pintar(); } }
        public Color SelectedColor { get { return selectedColor ?? tintColor; } set { selectedColor = value; Pintar(); } }
        public bool IsBorderedColor { get { return isBorderedColor; } set { isBorderedColor = value; Pintar(); } }

        public int SelectedSegment
        {
            get { return selectedSegment; }
            set
            {
                if (value == selectedSegment) return;
                set(value);
                SelectedSegmentChanged?.Invoke(this, selectedSegment);
            }
        }

        public void AddSegment(string _text)
        {
            Button b = new Button { Text = _text, FontSize = labelSize, Padding = 0, CornerRadius = 0 };
            int indice = segmentos.Count;
            b.Clicked += (s, e) => SelectedSegment = indice;
            segmentos.Add(b);
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Children.Add(b, indice, 0);
            Pintar();
        }

        /// <summary>
        /// Selects segment _index from code; an index outside the segments leaves none selected.
        /// </summary>
        public void set(int _index)
        {
            selectedSegment = (_index >= 0 && _index < segmentos.Count) ? _index : -1;
            Pintar();
        }

        public void setLabelSize(int _size)
        {
            labelSize = FontUtils.getRelativeFontSize(_size);
            foreach (Button b in segmentos) b.FontSize = labelSize;
        }

        private void Pintar()
        {
            for (int i = 0; i < segmentos.Count; i++)
            {
                bool sel = i == selectedSegment;
                segmentos[i].BackgroundColor = sel ? SelectedColor : Color.Transparent;
                segmentos[i].TextColor = sel ? tintTextColor : tintColor;
                segmentos[i].BorderColor = isBorderedColor ? tintColor : Color.Transparent;
                segmentos[i].BorderWidth = isBorderedColor ? 1 : 0;
            }
        }
    }
}
