using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Pages.Calendar.Details;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    public partial class AbsencesPage : MvxContentPage<AbsencesViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Builds the template for a group title cell: a bold label bound to Title sits above a
        /// separator line in a single-column grid. The factory runs for each cell, so every cell
        /// gets its own grid, label and separator.
        /// </summary>
        private DataTemplate CreateTitleCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(12, 6, 12, 3),
                    RowSpacing = 2
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The second row is fixed at one unit high, which makes the BoxView render as a
                // thin line under the title.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var titleLabel = new Label
                {
                    Margin = new Thickness(0)
                };
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // The unboxing cast requires the resource to hold a double, and a value of another
                // type throws at template creation.
                titleLabel.FontSize = (double)GetStaticResource("FontSizeMedium");
                titleLabel.FontAttributes = FontAttributes.Bold;
                grid.Children.Add(titleLabel);

                var separator = new BoxView
                {
                    Margin = new Thickness(0)
                };
                Grid.SetRow(separator, 1);
                separator.Color = (Color)GetStaticResource("ColorTextPrimaryLight");
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources take precedence, so a key defined on the page overrides the
        /// application-wide value.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // If the key is absent here as well, the indexer throws rather than returning null.
            return Application.Current.Resources[key];
        }
	}
}
