/*
 * Two-line title block for the file chooser dialog on a wheat background: the first line holds the
 * prompt and the second the name of the folder being shown, both at 16 dp.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Graphics;
using System;

namespace PrilaFen.FileManager
{
    public class Header : LinearLayout
    {

        TextView _text1;
        TextView _text2;
        Context context;
        /// <summary>
        /// Starting text size, in density-independent units, for both lines.
        /// </summary>
        private const int TAM_SIZE = 16;
        public Header(Context _context): base(_context)
        {
            this.SetBackgroundColor(Color.Wheat);
            this.Orientation = Orientation.Vertical;
            context = _context;

            SetViewProperties();
            AddViews();
            
        }

        private void SetViewProperties()
        {
            this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            
        }

        private void AddViews()
        {    
           
            var linearText = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
           
            _text1 = new TextView(context);
            _text1.SetTextSize(ComplexUnitType.Dip, TAM_SIZE);
            _text1.SetTextColor(Color.Black);
            _text2 = new TextView(context);
            _text2.SetTextSize(ComplexUnitType.Dip, TAM_SIZE);
            this.AddView(_text1, linearText);
            this.AddView(_text2, linearText);
            this.SetPadding(20, 5, 5, 5);
        }

        /// <summary>
        /// Fills the two lines from a Data entry (its name, then DIR or FILE); a null entry changes
        /// nothing.
        /// </summary>
        public void Update(Data product)
        {
            if (product != null)
            {
                this._text1.Text = product.Name;
                this._text2.Text = product.IsDir ? "DIR" : "FILE";

            }
        }
        
        /// <summary>
        /// setHeaderText routes here, replacing the 'Select File:' or 'Select directory:' prompt
        /// set in create().
        /// </summary>
        public void UpdateVal1(String product)
        {
            this._text1.Text = product;
        }

        /// <summary>
        /// Unlike DataRowView.UpdateFontSizeVal1, this size is in density-independent units, not
        /// pixels.
        /// </summary>
        public void UpdateFontSizeVal1(int _size)
        {
            this._text1.SetTextSize(ComplexUnitType.Dip, _size);
        }
        
        /// <summary>
        /// FileChooser.refresh writes the current folder's name here on every navigation.
        /// </summary>
        public void UpdateVal2(String product)
        {
            this._text2.Text = product;
        }
    }
}
