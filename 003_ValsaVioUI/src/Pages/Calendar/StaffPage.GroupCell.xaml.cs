/*
 * Builds the row template for a list on the staff calendar page: each cell is a one-column grid
 * with a bold title label above a thin separator line. The label's font size and the separator's
 * colour come from FindResource, which checks the page's own resources first and then falls back
 * to the application's resources.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Effects;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StackLayout = Xamarin.Forms.StackLayout;

namespace ValsaVio.UI.Pages.Calendar
{
    public partial class StaffPage : MvxContentPage<StaffViewModel>, IAppLifecycleObserver
    {
        private DataTemplate CreateItemTemplate()
        {
            // The factory lambda runs once for each cell created, so every cell gets its own views
            // and does its own resource lookups.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(12, 6, 12, 3),
                    RowSpacing = 2
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The fixed one-unit-high second row gives the separator its thickness.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var titleLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontSize = (double)FindResource("FontSizeMedium"),
                    FontAttributes = FontAttributes.Bold
                };
                // The "Title" binding is resolved against each cell's BindingContext.
                titleLabel.SetBinding(Label.TextProperty, "Title");
                Grid.SetRow(titleLabel, 0);
                grid.Children.Add(titleLabel);

                var separator = new BoxView
                {
                    Margin = new Thickness(0),
                    Color = (Color)FindResource("ColorTextPrimaryLight")
                };
                Grid.SetRow(separator, 1);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // The page's own resources take precedence, and this indexer throws if neither
            // dictionary holds the key.
            return Application.Current.Resources[key];
        }
    }
}
