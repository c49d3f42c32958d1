/*
 * Builds a floating action button in a grid plus a list of menu views placed over the same grid
 * span, and shows or hides those views as a vertical stack above it. The constructor creates the
 * button and adds it to the grid, and Add styles each menu view, hides it and adds it too. Every
 * open or close runs through Expand(bool), which sets the shared IsExpandedMenu flag, rotates and
 * recolours the button and animates the views. Item taps and setUnExpand set the flag to true
 * before toggling, so they always close the stack.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace PrilaFen.Controls
{
    /// <summary>
    /// Round main button plus a stack of menu views that share its grid cell. Tapping the button
    /// opens or closes the stack, and tapping an SELLEZOButton item closes it.
    /// </summary>
    class FloatingButtonMenu
    {
        /// <summary>
        /// True while the stack is shown; Expand() inverts it, so callers that need a definite end
        /// state set it first.
        /// </summary>
        bool IsExpandedMenu;
        Refractored.FabControl.FloatingActionButtonView b_;
        Grid parent;
        List<View> listMenu;
        /// <summary>
        /// Width requested for SELLEZOButton items in Add and for every listed view in setWidth.
        /// </summary>
        int WIDTH_BUTTON = 150;
        /// <summary>
        /// Vertical translation of the first item when open, and of every item when closed.
        /// </summary>
        int scala1 = -100;
        /// <summary>
        /// Added once per item when opening, so three items end at -100, -150 and -200.
        /// </summary>
        int offset = -50;
        uint time_animation = 100;
        /// <summary>
        /// Image shown while closed; Expand restores it on close but shows the literal "mas" while
        /// open.
        /// </summary>
        string ImageStandar = "mas";
        internal FloatingButtonMenu(Grid _parent)
        {
            parent = _parent;
            listMenu = new List<View>();
            createButton();
        }

        internal Refractored.FabControl.FloatingActionButtonView Get()
        {
            return this.b_;
        }

        internal void setImage(string _image)
        {
            // Stored as well as applied so that closing the menu restores this image instead of
            // the default.
            this.ImageStandar = _image;
            this.b_.ImageName = _image;

        }

        protected void createButton()
        {

            this.b_ = new Refractored.FabControl.FloatingActionButtonView();
            this.b_.VerticalOptions = LayoutOptions.End;
            this.b_.HorizontalOptions = LayoutOptions.Start;
            this.b_.ColorNormal = Color.Maroon;
            this.b_.ColorPressed = Color.DarkRed;
            this.b_.Clicked += B__Click;
            this.b_.VerticalOptions = LayoutOptions.End;
            this.b_.HorizontalOptions = LayoutOptions.Start;
            this.b_.HasShadow = true;
            this.b_.Size = Refractored.FabControl.FloatingActionButtonSize.Normal;
            this.b_.ImageName = ImageStandar;

            // Spans column 0 to the column count and row 0 to the row count, or one cell when a
            // grid has no definitions, so the button covers the whole grid; for example, 2 columns
            // and 3 rows give a 2×3 span.
            this.parent.Children.Add(this.b_, 0,
                   parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                    parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);

        }

        internal void Add(View view)
        {
            this.listMenu.Add(view);
            view.VerticalOptions = LayoutOptions.End;
            view.HorizontalOptions = LayoutOptions.Start;
            view.IsVisible = false;
            // Only SELLEZOButton items get this styling and the closing click handler, so tapping any
            // other view leaves the stack open.
            if (view is ObleLix.Controles.SELLEZOButton)
            {
                ObleLix.Controles.SELLEZOButton item = (ObleLix.Controles.SELLEZOButton)view;
                item.FontAttributes = FontAttributes.Bold;
                item.FontSize = 16;
                item.HeightRequest = 45;
                item.WidthRequest = this.WIDTH_BUTTON;
                item.Padding = 0;
                item.Margin = 0;
                item.CornerRadius = 10;
                item.Clicked += V_Clicked;
            }

            // Same span as the button, so every item starts stacked over it and only the upward
            // translation in Expand separates them.
            this.parent.Children.Add(view, 0,
                 parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                 parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);
        }

        internal void Remove(View view)
        {
            // Only list membership changes, and the view stays a grid child; Expand and
            // UpdateLayoutInParent no longer move, show or hide it.
            if (listMenu.Contains(view))
            {
                listMenu.Remove(view);
            }
        }

        private void V_Clicked(object sender, System.EventArgs e)
        {
            // Forcing the flag to true makes the toggle in Expand() produce false, so tapping an
            // item closes the stack even if it was already closed.
            this.IsExpandedMenu = true;
            Expand();
        }

        internal void SetMini()
        {
            this.b_.Size = Refractored.FabControl.FloatingActionButtonSize.Mini;
        }

        internal void setUnExpand()
        {
            // Same force-then-toggle as V_Clicked, so this always ends in the closed state.
            this.IsExpandedMenu = true;
            Expand();
        }

        internal void SetSize(double _size)
        {
            this.b_.WidthRequest = _size;
            this.b_.HeightRequest = _size;
        }

        /// <summary>
        /// Applies to every listed view, SELLEZOButton or not, and to views added later through Add.
        /// </summary>
        internal void setWidth(int width)
        {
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


        internal void Expand()
        {
            Expand(!IsExpandedMenu);
        }
        internal void Expand(bool value)
        {
            try
            {
                int slump = this.scala1;
                // The flag is set before any animation runs, and any exception from the animations
                // is swallowed by the catch below, leaving the new flag value in place.
                this.IsExpandedMenu = value;

                if (this.IsExpandedMenu)
                {
                    this.b_.RotateTo(45.0, this.time_animation, null);
                    this.b_.ImageName = "mas";
                    this.b_.ColorNormal = Color.DarkCyan;
                    // For three items: pos 0 shows item 0 and sends items 0 to 2 to y -100, pos 1
                    // shows item 1 and sends items 1 and 2 to -150, and pos 2 sends item 2 to
                    // -200. The last target each item gets is scala1 + pos × offset, so later
                    // items sit higher, all at x 20.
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
                    this.b_.RotateTo(0, this.time_animation, null);
                    this.b_.ColorNormal = Color.Maroon;
                    this.b_.ImageName = this.ImageStandar;
                    for (int pos = 0; pos < listMenu.Count; pos++)
                    {
                        // Items slide back to -100 over 100 × 2 / 3 = 66 ms (integer division);
                        // TranslateTo is not awaited, so the next loop hides them at once.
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

        /// <summary>
        /// Re-adds the button and then every listed view, with spans recomputed from the grid's
        /// current row and column definitions. Adding the button first keeps the menu views after
        /// it in the child list.
        /// </summary>
        public void UpdateLayoutInParent()
        {
            if (parent != null)
            {
                if (parent.Children.Contains(this.b_)) { parent.Children.Remove(this.b_); }
                parent.Children.Add(this.b_, 0,
                   parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                    parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);

                foreach (View v in listMenu)
                {
                    if (parent.Children.Contains(v)) { parent.Children.Remove(v); }
                    parent.Children.Add(v, 0,
                                    parent.ColumnDefinitions.Count == 0 ? 1 : parent.ColumnDefinitions.Count, 0,
                                    parent.RowDefinitions.Count == 0 ? 1 : parent.RowDefinitions.Count);
                }
            }
        }


    }
}
