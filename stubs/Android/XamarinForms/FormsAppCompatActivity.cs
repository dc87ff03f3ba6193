// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a
// Forms Application. It sends Appearing to each page that becomes visible and Disappearing to the
// one it replaced, lays the visible pages and popups out on the screen, builds the renderers of what they
// show, and passes the activity lifecycle on to the Application (start, sleep, resume, back).
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private List<Page> _visiblePages = new List<Page>();
        private Looper _looper;
        private bool _started;
        private bool _paused;

        /// <summary>Layout ids of the tab bar and toolbar (set before OnCreate inflates them).</summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        public Application FormsApplication => _application;

        /// <summary>The visible pages, outermost first (containers, then what they show).</summary>
        public IReadOnlyList<Page> VisiblePages => _visiblePages;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>The pages show (and get Appearing) once the activity is resumed, as after a device's first layout.</summary>
        protected void LoadApplication(Application application)
        {
            _application = application;
            Xamarin.Forms.Application.Current = application;
            _looper = Looper.MyLooper();
            if (_looper != null)
            {
                // Pages change by navigation, presenters and popups: look after every UI message.
                _looper.AfterMessage += RefreshVisiblePages;
            }
            if (IsResumed)
            {
                RefreshVisiblePages();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }
            RefreshVisiblePages();
        }

        protected override void OnDestroy()
        {
            if (_looper != null)
            {
                _looper.AfterMessage -= RefreshVisiblePages;
            }
            base.OnDestroy();
        }

        /// <summary>The visible page handles back first (a navigation page pops); if not, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }

        public void RefreshVisiblePages()
        {
            if (_application == null)
            {
                return;
            }
            var root = _application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage;
            var now = new List<Page>();
            Collect(root, now);
            var gone = _visiblePages.Where(p => !now.Contains(p)).Reverse().ToList();
            var added = now.Where(p => !_visiblePages.Contains(p)).ToList();
            _visiblePages = now;
            var config = Resources.Configuration;
            var screen = new Rectangle(0, 0, config.ScreenWidthDp, config.ScreenHeightDp);
            if (added.Count == 0 && gone.Count == 0 && PopupNavigation.Instance.PopupStack.All(p => p.Bounds == screen))
            {
                return;
            }
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }
            // Each page (and each popup) fills the screen, as its renderer would size it.
            foreach (var page in now.Concat(PopupNavigation.Instance.PopupStack).Where(p => p.Bounds != screen))
            {
                try
                {
                    page.Layout(screen);
                }
                catch (System.Exception e)
                {
                    System.Console.Error.WriteLine($"[platform] layout of {page.GetType().Name} failed: {e.Message}");
                }
            }
            foreach (var page in added)
            {
                CreateRenderers(page);
                page.SendAppearing();
            }
        }

        private void Collect(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    if (IsFlyoutShown(flyout))
                    {
                        Collect(flyout.Flyout, pages);
                    }
                    Collect(flyout.Detail, pages);
                    break;
                case NavigationPage navigation:
                    Collect(navigation.CurrentPage, pages);
                    break;
                case IPageContainer<Page> container:
                    Collect(container.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>A tablet in landscape shows the flyout beside the detail; otherwise only while presented.</summary>
        private bool IsFlyoutShown(FlyoutPage flyout)
        {
            var config = Resources.Configuration;
            var landscape = config.ScreenWidthDp > config.ScreenHeightDp;
            switch (flyout.FlyoutLayoutBehavior)
            {
                case FlyoutLayoutBehavior.Split:
                    return true;
                case FlyoutLayoutBehavior.SplitOnLandscape:
                    return landscape || flyout.IsPresented;
                case FlyoutLayoutBehavior.Default:
                    return (Device.Idiom == TargetIdiom.Tablet && landscape) || flyout.IsPresented;
                default:
                    return flyout.IsPresented;
            }
        }

        /// <summary>Renderers for the page's content (not its child pages), as a device builds them when showing it.</summary>
        private void CreateRenderers(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is Page)
                {
                    continue;
                }
                if (child is VisualElement visual)
                {
                    Platform.GetOrCreateRenderer(visual, this);
                }
                CreateRenderers(child);
            }
        }
    }
}
