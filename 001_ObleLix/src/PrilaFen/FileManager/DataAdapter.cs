/*
 * Shows a list of Data entries as Android list rows, each with an icon and two lines of text.
 * DataAdapter reads the list it was given rather than a copy, so changes to that list show once
 * the view re-queries it. GetView reuses a recycled DataRowView when one is passed in and fills it
 * through Update. Data is the plain record each row displays.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace PrilaFen.FileManager
{
    public class DataAdapter : BaseAdapter<Data>
    {
        

        /// <summary>
        /// Held by reference; FileChooser passes its own _list_ here and refills that list on each
        /// folder change.
        /// </summary>
        List<Data> items;
        Activity context;
        public DataAdapter(Activity context, List<Data> items) 
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// Uses the position as the id, so an id only identifies a row for the current list
        /// contents.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Data this[int position]
        {
            get {return items[position];}
        }
        public override int Count
        {
            get {return items.Count;}
        }
        
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A null convertView, or one of another type, gives a new row; a recycled DataRowView
            // keeps its old content until Update overwrites it.
            var view = (convertView as DataRowView) ?? new DataRowView(context);

            var product = items[position];
            view.Update(product);
            return view;

        }
    }

    /// <summary>
    /// Fields start as false and empty strings, so a new Data with only Name set can still be
    /// displayed.
    /// </summary>
    public class Data
    {
        public bool IsDir = false;
        public String fullPath= String.Empty;
        public String Name= String.Empty;

    }
    /// <summary>
    /// Horizontal row with the icon on the left, then a vertical stack with the name above a second
    /// line of text.
    /// </summary>
    public class DataRowView : LinearLayout
    {
        
        ImageView _imageText;
        TextView _text1;
        TextView _text2;
        Context context;
        
        public DataRowView(Context _context): base(_context)
        {
            this.Orientation = Orientation.Horizontal;
            context = _context;
            
            SetViewProperties();
            AddViews();
            
            this.SetPadding(20, 5, 5, 5);
        }
        
        private void SetViewProperties()
        {
            // Fixed height of 100 pixels and the full width of the parent.
            this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 100);
        }

        private void AddViews()
        {
            var linearText = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            _imageText = new ImageView(context);
            _imageText.SetMinimumWidth(100);
            _imageText.SetForegroundGravity(GravityFlags.Center);
            _text1 = new TextView(context);
            _text1.SetTextSize(ComplexUnitType.Dip, 14);
            _text1.SetTextColor(Color.Navy);
            _text2 = new TextView(context);
            _text2.SetTextSize(ComplexUnitType.Dip, 14);
            this.AddView(_imageText, linearText);
            LinearLayout linearLayout = new LinearLayout(context);
            linearLayout.Orientation = Orientation.Vertical;
            linearLayout.AddView(_text1, linearText);
            linearLayout.AddView(_text2, linearText);
            this.AddView(linearLayout, linearText);
        }

        public void Update(Data product)
        {
            // A null entry leaves the row unchanged, which on a recycled view means the previous
            // row's content stays visible.
            if (product != null)
            {
                this._imageText.SetImageResource(product.IsDir ? Resource.Drawable.directory_icon : Resource.Drawable.file_icon);
                this._text1.Text = product.Name;
                this._text2.Text = product.IsDir ? "DIR" : "FILE";
                
            }
        }
        
        public void UpdateVal1(String product)
        {
            this._text1.Text = product;
        }
         
        /// <summary>
        /// Uses pixels, while the constructor sets 14 in density-independent units, so the same
        /// number gives different sizes on different screens.
        /// </summary>
        public void UpdateFontSizeVal1(int _size)
        {
            this._text1.SetTextSize(ComplexUnitType.Px, _size);
        }
        
        public void UpdateVal2(String product)
        {
            this._text2.Text = product;
        }
        
        public void UpdateImage(int _imageID)
        {
            this._imageText.SetImageResource(_imageID);
        }
        
        /// <summary>
        /// A scale of exactly 1 skips the assignment, leaving any scale set by an earlier call in
        /// place.
        /// </summary>
        public void UpdateImage(int _imageID, float _scale)
        {
            this._imageText.SetImageResource(_imageID);
            if (_scale != 1)
            {
                this._imageText.ScaleX = _scale;
                this._imageText.ScaleY = _scale;
            }

            _imageText.SetForegroundGravity(GravityFlags.Center);
        }
        
    }
}
