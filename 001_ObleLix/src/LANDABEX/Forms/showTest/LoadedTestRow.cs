/*
 * Draws one list row by copying a `LoadedTestModel`'s fields into an image and five bold labels
 * laid out across a single grid row.
 */
using ObleLix.clases.Utils;
using Xamarin.Forms;

namespace LANDABEX.Forms.showTest
{
	public class LoadedTestRow : ViewCell
	{
		private Grid grid;
		private Label text;
		private Label detail;
		private Label text2;
		private Label text3;
		private Label text4;
		private Image imagen;
		
		public LoadedTestRow()
		{			
			Height = 100;
			
			grid = new Grid
			{
				Padding = new Thickness(2, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			// Six star columns: the image column is half as wide as each of the five text columns,
			// so it takes 0.5/5.5 of the row width.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			imagen = new Image
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit
			};
			
			text = LFactory(Color.Navy);
			detail = LFactory(Color.Maroon);
            text2 = LFactory(Color.Black);
			text3 = LFactory(Color.Black);
			text4 = LFactory(Color.Black);

			// Column order is image, name, description, text2, text3 and text4. In the form these
			// last three hold extra details, the date and the time.
			grid.Children.Add(imagen, 0, 0);
			grid.Children.Add(text, 1, 0);
			grid.Children.Add(detail, 2, 0);
			grid.Children.Add(text2, 3, 0);
			grid.Children.Add(text3, 4, 0);
			grid.Children.Add(text4, 5, 0);
			View = grid;
		}
		
		/// <summary>
		/// Makes the labels share one look (relative size 16, bold, vertically centred,
		/// left-aligned) and differ only in colour.
		/// </summary>
		protected Label LFactory(Color _color)
		{
			Label l = new Label
			{
				TextColor = _color,
				FontSize = FontUtils.getRelativeFontSize(16),
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			return l;
		}
		
		/// <summary>
		/// Runs when a row is bound or reused for another item. Values are copied once, so editing
		/// a model's properties later does not refresh a row that is already shown.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext != null)
			{
				var m = BindingContext as LoadedTestModel;
				// `Img` is a plain string used as the image source, so its value is resolved as a
				// file or resource name.
				imagen.Source = m.Img;
				detail.Text = m.Description;
				text.Text = m.Name;
				text2.Text = m.text2;
				text3.Text = m.text3;
				text4.Text = m.text4;
			}
		}
	}

}
