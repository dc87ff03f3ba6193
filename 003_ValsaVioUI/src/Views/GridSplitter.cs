using System;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    /// <summary>
    /// A bar standing in its own column (or row) of a Grid. The platform renderer reports each
    /// drag step in device-independent units; the column (or row) before the bar takes the step.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GridSplitter : View
    {
        /// <summary>
        /// The column before the splitter grows by dx and the row before it by dy, as absolute
        /// sizes. A star or auto size is first read from where the splitter stands, so the pane
        /// before it is taken to start at the grid's edge.
        /// </summary>
        public void UpdateGrid(double dx, double dy)
        {
            if (!(Parent is Grid grid))
            {
                return;
            }

            var column = Grid.GetColumn(this);
            if (column > 0 && column <= grid.ColumnDefinitions.Count)
            {
                var definition = grid.ColumnDefinitions[column - 1];
                var width = definition.Width.IsAbsolute ? definition.Width.Value : X - grid.Padding.Left - grid.ColumnSpacing;
                definition.Width = new GridLength(Math.Max(0, width + dx));
            }

            var row = Grid.GetRow(this);
            if (row > 0 && row <= grid.RowDefinitions.Count)
            {
                var definition = grid.RowDefinitions[row - 1];
                var height = definition.Height.IsAbsolute ? definition.Height.Value : Y - grid.Padding.Top - grid.RowSpacing;
                definition.Height = new GridLength(Math.Max(0, height + dy));
            }
        }
    }
}
