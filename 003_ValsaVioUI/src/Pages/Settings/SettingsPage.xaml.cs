/*
 * Shows the settings screen for SettingsViewModel as a detail page in a navigation page without
 * history, and narrows its layout grid whenever the page is sized.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Settings
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            // This creates the grid field, which OnSizeAllocated uses.
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The grid's width is 24 less than the page's width, up to 640: a 400-wide page gives
            // 376, and a 1000-wide page gives 640.
            grid.WidthRequest = Math.Min(width - 24d, 640d);

            base.OnSizeAllocated(width, height);
        }
    }
}
