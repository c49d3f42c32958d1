/*
 * Makes an SELLEZOButton that is itself the round main button of a pop-up menu, placed across a
 * grid together with the menu views passed to Add. The button keeps itself square and round by
 * resizing on each size change. Its click toggles IsExpandedMenu in Expand, which rotates and
 * recolours the button and then animates the listed views up into a stack, or back down and out of
 * sight. Clicks on SELLEZOButton items force a close.
 */
using ObleLix.Controles;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XamarinRAdarPlot.Controls
{
/// <summary>
/// Menu variant where the main button is itself an SELLEZOButton, kept round by its size handler.
/// </summary>
class FloatingButtonMenuV2: SELLEZOButton
    {
        bool IsExpandedMenu;
        Grid parent;
        List<View> listMenu;
        int WIDTH_BUTTON = 150;
        int scala1 = -100;
        int offset = -50;
        uint time_animation = 100;
        internal FloatingButtonMenuV2(Grid _parent)
        {
            parent = _parent;
            listMenu = new List<View>();
            createButton();
            // Subscribed after createButton, so the initial setSize(65) there runs before this
            // handler is attached.
            SizeChanged += FloatingButtonMenuV2_SizeChanged;
            
        }

        void FloatingButtonMenuV2_SizeChanged(object sender, EventArgs e)
        {
            // Uses the smaller side; for example, width 80 and height 65 give setSize(65), a 65×65
            // request with corner radius 32.
            var size = (this.Width > this.Height) ? this.Height : this.Width;
            this.setSize(size);
        }

        internal SELLEZOButton Get()
        {
            return this;
        }
   

        protected void createButton()
        {
         
            this.setMainColor(Color.Maroon); 
            this.Clicked += B__Click; 
            this.VerticalOptions = LayoutOptions.End;
            this.HorizontalOptions = LayoutOptions.Start;  
            this.ImageSource = "mas";
            // The default 65 gives a corner radius of 32, so the button is round before any size
            // change.
            setSize(65);
            this.Padding = new Thickness(10, 0, 10,0);
            // Same whole-grid span as the menu views, with 1 used for a grid with no definitions,
            // so items start on top of the button.
            this.parent.Children.Add(this, 0,
                   parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                    parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);

        }

        internal void Add(View view)
        {
            this.listMenu.Add(view);
            view.VerticalOptions = LayoutOptions.End;
            view.HorizontalOptions = LayoutOptions.Start;
            view.IsVisible = false;
            if (view is SELLEZOButton)
            {
                SELLEZOButton item = (SELLEZOButton)view;
                item.FontAttributes = FontAttributes.Bold;
                item.FontSize = 16;
                item.HeightRequest = 45;
                item.WidthRequest = this.WIDTH_BUTTON;
                item.Padding = 0;
                item.Margin = 0;
                item.CornerRadius = 10;
                item.Clicked += V_Clicked;
            }

            this.parent.Children.Add(view, 0,
                 parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                 parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);
        }
 

        private void V_Clicked(object sender, System.EventArgs e)
        {
            // Forcing the flag to true before the toggle means any item tap ends with the menu
            // closed.
            this.IsExpandedMenu = true;
            Expand();
        }


        internal void setSize(double _size)
        {
            this.TamañoModificable = true;
            this.WidthRequest = _size; 
            this.HeightRequest = _size; 
            // The cast happens before the division, so odd sizes round down: 65 gives 32.
            this.CornerRadius = (int)_size / 2;
        }

        internal void setWidth(int width)
        {
            // Applies to every listed view, and Add uses the new width for SELLEZOButton items
            // added later.
            this.WIDTH_BUTTON = width;
            foreach (View item in listMenu)
            {
                item.WidthRequest = this.WIDTH_BUTTON;
            }
        }
        private void B__Click(object sender, System.EventArgs e)
        {
            Expand();
        }

        protected  void Expand()
        {
            try
            {
                
                int slump = this.scala1;
                // There is no overload that takes a target state, so each call inverts the flag.
                this.IsExpandedMenu =!IsExpandedMenu;

                if (this.IsExpandedMenu)
                {
                    this.RotateTo(45.0, this.time_animation, null); 
                    this.setMainColor(Color.DarkCyan); 
                    // The item at index pos ends at y = -100 - 50 × pos, so three items sit at
                    // -100, -150 and -200.
                    for (int pos = 0; pos < listMenu.Count; pos++)
                    {
                        listMenu[pos].IsVisible = true;
                        for (int p = pos; p < listMenu.Count; p++)
                        {
                            listMenu[p].TranslateTo(20, slump, this.time_animation);
                        }
                        slump += this.offset;
                    }

                }
                else
                {
                    this.RotateTo(0, this.time_animation, null); 
                    this.setMainColor(Color.Maroon); 
                    for (int pos = 0; pos < listMenu.Count; pos++)
                    {
                        // The collapse takes 100 × 2 / 3 = 66 ms, but the animation is not
                        // awaited, so the views are hidden immediately after.
                        listMenu[pos].TranslateTo(20, this.scala1, this.time_animation * 2 / 3);
                    }

                    for (int pos = 0; pos < listMenu.Count; pos++)
                    {
                        listMenu[pos].IsVisible = false;
                    }
                }

            }
            catch { string mens = string.Empty; }
        }

    }
}
