using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Forms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaVio.UI.Views;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.UI.Helpers;
using ValsaVio.Core.Services.API;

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
