using System.Reflection;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

using ValsaVio.Core.ViewModels.Main;
using ValsaVio.UI.Views;

namespace ValsaVio.UI.Pages.Main
{
    /// <summary>
    /// The root flyout page of MainViewModel: MainMenuPage becomes its flyout and the pages shown
    /// next its detail. A detail page marked PreventMasterDetailPageGesture(true) turns off the
    /// swipe that opens the menu, so its own swipes (the calendar's) stay with it.
    /// </summary>
    [Preserve(AllMembers = true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Root, WrapInNavigationPage = false)]
    public class MainPage : MvxFlyoutPage<MainViewModel>
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Detail))
            {
                var detailPage = (Detail as NavigationPage)?.CurrentPage ?? Detail;
                var attribute = detailPage?.GetType().GetCustomAttribute<PreventMasterDetailPageGestureAttribute>();
                IsGestureEnabled = !(attribute?.Prevent ?? false);
            }
        }
    }
}
