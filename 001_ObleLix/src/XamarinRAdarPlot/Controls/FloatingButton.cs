/*
 * Creates a single floating action button with a maroon colour scheme and a default image, and
 * places it over the whole of a given grid. It attaches no click handler and keeps no menu list,
 * so callers reach the button through Get to wire up its behaviour.
 */
using PrilaFen.Controls;
using System;
using Xamarin.Forms;

namespace XamarinRAdarPlot.Controls
{
    class FloatingButton
    {
        bool IsExpandedMenu;
        Refractored.FabControl.FloatingActionButtonView b_;
        Grid parent;   
        int WIDTH_BUTTON = 150;
        int scala1 = -100;
        int offset = -50;
        uint time_animation = 100;
        internal FloatingButton(Grid _parent)
        {
            parent = _parent;
            createButton();
        }

        internal Refractored.FabControl.FloatingActionButtonView Get()
        {
            return this.b_;
        }

        internal void setImage(string _image)
        {

            // Only the button's image changes, and nothing here keeps the name to restore it
            // later.
            this.b_.ImageName = _image;
        }

        protected void createButton()
        {

            this.b_ = new Refractored.FabControl.FloatingActionButtonView();
            this.b_.VerticalOptions = LayoutOptions.End;
            this.b_.HorizontalOptions = LayoutOptions.Start;
            this.b_.ColorNormal = Color.Maroon;
            this.b_.ColorPressed = Color.DarkRed;
         
            this.b_.VerticalOptions = LayoutOptions.End;
            this.b_.HorizontalOptions = LayoutOptions.Start;
            this.b_.HasShadow = true;
            this.b_.Size = Refractored.FabControl.FloatingActionButtonSize.Normal;
            this.b_.ImageName = "mas"; 
            // Column span runs from 0 to the column count and row span from 0 to the row count,
            // with 1 used when the grid has no definitions, so the button covers the whole grid.
            this.parent.Children.Add(this.b_, 0,
                   parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                    parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);

        }
 

       internal void SetMini()
        {
            this.b_.Size = Refractored.FabControl.FloatingActionButtonSize.Mini;
        }
 
       

        internal void SetSize(double _size)
        {
            this.b_.WidthRequest = _size;
            this.b_.HeightRequest = _size;
        }
      
    
    }
}
