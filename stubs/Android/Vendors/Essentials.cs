// Stands in for the Android half of Xamarin.Essentials: Platform.Init(Application) and
// Platform.CurrentActivity (the resumed activity, tracked through the activity lifecycle).
// The served Xamarin.Essentials 1.8.1 netstandard assembly has no Platform type, so nothing clashes.
using Android.App;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static CurrentActivityTracker _tracker;

        public static Context AppContext { get; private set; }

        public static Activity CurrentActivity => _tracker?.Current;

        public static void Init(Application application)
        {
            AppContext = application;
            if (_tracker != null)
            {
                application.UnregisterActivityLifecycleCallbacks(_tracker);
            }
            _tracker = new CurrentActivityTracker();
            application.RegisterActivityLifecycleCallbacks(_tracker);
        }
    }
}
