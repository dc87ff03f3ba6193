using MvvmCross;

namespace ValsaVio.UI.Views
{
    /// <summary>
    /// OnStart marks a launch. OnSleep and OnResume can follow repeatedly as the app moves between
    /// background and foreground.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IAppLifecycleObserver
    {
        /// <summary>
        /// Called after the application finished launching (started).
        /// </summary>
        void OnStart();

        /// <summary>
        /// Called when the application comes back into the foreground.
        /// </summary>
        void OnResume();

        /// <summary>
        /// Called when the application goes to the background.
        /// </summary>
        void OnSleep();
    }
}
