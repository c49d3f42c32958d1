/*
 * Draws one row of the file list as an icon, the file name and a check box, and keeps that check
 * box in step with the row's DataFile. Taps and check box changes write IsChecked back to the data
 * and notify the owning CheckedListView. When that list allows one selection, a newly checked cell
 * raises a static event that every created cell listens to, so the others clear their boxes.
 * DataFile is the plain record each row is bound to.
 */
using Xamarin.Forms;
using System;
using Xamarin.Essentials;

namespace LANDABEX.CustomControls
{
    public class SELLEZOSwitchCell : ViewCell
    {
        private Image image;
        private Label text;
        private DataFile elem;
        private CheckBox checkbox;
        /// <summary>
        /// Static, so one event is shared by all cells, and each constructor adds its own handler
        /// to it.
        /// </summary>
        protected static event EventChangedSelected FireEventChangedSelected;
        private object ParentThis;

        protected delegate void EventChangedSelected(SELLEZOSwitchCell _element);

        public SELLEZOSwitchCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(5, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            text = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = Color.Black,

            };
            Tapped += SELLEZOSwitchCell_Tapped;

            image = new Image { Source = "file" };
            checkbox = new CheckBox
            {
                IsChecked = false
            };
            checkbox.CheckedChanged += Checkbox_CheckedChanged;

            text.SetBinding(Label.TextProperty, "filename");

            grid.Children.Add(image, 0, 0);
            grid.Children.Add(text, 1, 0);
            grid.Children.Add(checkbox, 2, 0);

            View = grid;

            FireEventChangedSelected += SELLEZOSwitchCell_FireEventChangedSelected;
        }

        private void SELLEZOSwitchCell_FireEventChangedSelected(SELLEZOSwitchCell _element)
        {
            // Cells are matched by Id, so the cell that raised the event keeps its check. Every
            // other checked cell is cleared, which runs Checkbox_CheckedChanged and writes false
            // into its data.
            if (this.Id != _element.Id && checkbox.IsChecked)
            {
                checkbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Metodo Tapped, se marca o desmarc el elemento.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SELLEZOSwitchCell_Tapped(object sender, EventArgs e)
        {
            DataFile elem = BindingContext as DataFile;
            // Folder rows are not toggled here because the list's ItemTapped opens them, but the
            // call to the list below still runs for them.
            if (elem != null && !elem.IsDir)
            {
                checkbox.IsChecked = !checkbox.IsChecked;
                elem.IsChecked = checkbox.IsChecked;

                if (OneSelection && elem.IsChecked)
                {
                    FireEventChangedSelected((SELLEZOSwitchCell)sender);
                }
            }
            if (Parent != null)
                if(Parent is CheckedListView)
                    (Parent as CheckedListView).setFireEventChangedSelected((SELLEZOSwitchCell)sender);
        }


        private void Checkbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var data = BindingContext as DataFile;
            if (data != null && !data.IsDir)
            {
                // Comparing with the data first means that when OnBindingContextChanged sets the
                // box to the stored value, nothing is raised.
                bool changed = data.IsChecked != checkbox.IsChecked;
                data.IsChecked = checkbox.IsChecked;
                if (changed && checkbox.IsChecked && OneSelection)
                    FireEventChangedSelected?.Invoke(this);
                // The owning list enables its accept button from its own event, as for a tap on the row.
                if (changed && Parent is CheckedListView list)
                    list.setFireEventChangedSelected(this);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var elem = BindingContext as DataFile;
            if (elem != null)
            {
                // The same cell can be given another DataFile, so every visual part is reset from
                // it; folder rows hide and disable the check box.
                image.Source = elem.IsDir ? "dir" : "file1";
                text.Text = elem.filename;
                checkbox.IsVisible = !elem.IsDir;
                checkbox.IsEnabled = !elem.IsDir;
                checkbox.IsChecked = elem.IsChecked;
            }
            this.elem = elem;
        }

        public bool OneSelection
        {
            get
            {
                // A cell not yet attached to a list reports false, so it raises no
                // exclusive-selection event.
                if (Parent == null)
                    return false;
                CheckedListView parent = Parent as CheckedListView;
                return parent.OneSelection;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                elem = null;
            }
            else
            {
                ParentThis = Parent;
            }
        }
    }

    public class DataFile
    {
        /// <summary>
        /// Check state is kept in the data rather than the cell, so OnBindingContextChanged can
        /// restore it.
        /// </summary>
        public bool IsChecked;
        public bool IsDir;
        public string filename = string.Empty;
        public string fullpath = string.Empty;

        public DataFile()
        {
        }
        public DataFile(string _f)
        {
            filename = _f;
            IsChecked = false;
        }
    }
}
