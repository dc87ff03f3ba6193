using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using ValsaVio.UI.Views;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.UI.Helpers;
using ValsaVio.Core.Services.API;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace ValsaVio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class App : MvxFormsApplication
    {
        IUserAuthService _userAuthService;
        ISeldenorDomainService _seldenorDomainService;
        public App()
        {
            InitializeComponent();
        }

        //Called when the application starts
        protected override void OnStart()
        {
            // Services are resolved here rather than in the constructor so the IoC container is
            // set up by the time they are looked up.
            _userAuthService = Mvx.IoCProvider.Resolve<IUserAuthService>();
            _seldenorDomainService = Mvx.IoCProvider.Resolve<ISeldenorDomainService>();

            //Trigger OnStart for any interested views - any pages that might have requested it
            foreach (var page in this.FindShownPages<IAppLifecycleObserver>())
            {
                page.OnStart();
            }

            // Domain data is refreshed only for a signed-in user. The task is not awaited, so
            // start-up does not wait on it and its failures are not seen here.
            if (_userAuthService.IsAuthenticated)
            {
                _seldenorDomainService.RefreshAsync();
            }
        }

        //Called when the application goes to sleep
        protected override void OnSleep()
        {
            //Trigger OnSleep for any interested views - any pages that might have requested it
            foreach (var page in this.FindShownPages<IAppLifecycleObserver>())
            {
                page.OnSleep();
            }
        }

        //Called when the application wakes up
        protected override void OnResume()
        {
            //Trigger OnResume for any interested views - any pages that might have requested it
            foreach (var page in this.FindShownPages<IAppLifecycleObserver>())
            {
                page.OnResume();
            }
        }

        /// <summary>
        /// The pages of type TPage now shown: the main page and the pages it holds, then the
        /// popups over it, bottom first. The list is taken at once, so the callers may navigate.
        /// </summary>
        public IEnumerable<TPage> FindShownPages<TPage>()
        {
            return FindShownPages<TPage>(MainPage)
                .Concat(PopupNavigation.Instance.PopupStack.SelectMany(FindShownPages<TPage>))
                .ToList();
        }

        /// <summary>
        /// The page itself when it is a TPage, then those of its flyout and detail, or of its
        /// navigation stack. A null page has none.
        /// </summary>
        public IEnumerable<TPage> FindShownPages<TPage>(Page page)
        {
            var shownPages = new List<TPage>();
            if (page is TPage match)
            {
                shownPages.Add(match);
            }

            switch (page)
            {
                case FlyoutPage flyoutPage:
                    shownPages.AddRange(FindShownPages<TPage>(flyoutPage.Flyout));
                    shownPages.AddRange(FindShownPages<TPage>(flyoutPage.Detail));
                    break;
                case NavigationPage navigationPage:
                    shownPages.AddRange(FindInNavigationStack<TPage>(navigationPage));
                    break;
            }

            return shownPages;
        }

        /// <summary>
        /// Walks every page on a navigation stack and yields each shown page of type TPage found
        /// beneath it. A null result from the search is skipped rather than enumerated.
        /// </summary>
        private IEnumerable<TPage> FindInNavigationStack<TPage>(NavigationPage navigationPage)
        {
            foreach (var page in navigationPage.Navigation.NavigationStack)
            {
                var matches = this.FindShownPages<TPage>(page);
                if (matches != null)
                {
                    foreach (var match in matches)
                        yield return match;
                }
            }
        }
    }
}
