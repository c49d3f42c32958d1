using Xamarin.Forms;

namespace Shared.Controls
{
    /// <summary>
    /// Makes grids whose columns and rows take star sizes in the given proportions.
    /// </summary>
    public static class GridFactory
    {
        public static Grid createGrid(int columns, int rows, double[] columnWidths, double[] rowHeights)
        {
            Grid grid = new Grid();
            for (int i = 0; i < columns; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columnWidths[i], GridUnitType.Star) });
            for (int i = 0; i < rows; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeights[i], GridUnitType.Star) });
            return grid;
        }
    }
}
