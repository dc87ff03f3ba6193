/*
 * Popup page that sizes its content frame to the space it is given and starts loading the details
 * view each time it appears. Only positive sizes that differ from the last one recorded change the
 * frame.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.ViewModels.Calendar.Details;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public partial class ConstructionSiteDetailsTabletPage : MvxPopupPage<ConstructionSiteDetailsViewModel>
    {
        /// <summary>
        /// Last positive size applied to the frame, used to spot repeated layout passes with the
        /// same size.
        /// </summary>
        double _lastWidth;
        double _lastHeight;

        public ConstructionSiteDetailsTabletPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Width or height of 0 is sometimes sent when closing the page, this prevents a soft lock
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // An unchanged size skips setting the frame size again.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Wide screens cap the width at 450, so 800 gives 450. Narrower ones use 80%, so 400
            // gives 320. Height is always half, so 1000 gives 500.
            if (width > 500)
                frameContent.WidthRequest = 450;
            else
                frameContent.WidthRequest = width * 0.8;

            frameContent.HeightRequest = height * 0.5;

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The load is handed to DiscardTask rather than awaited, so OnAppearing returns
            // without waiting for it.
            constructionSiteDetailsView.LoadDetailsAsync().DiscardTask();
        }
    }
}
