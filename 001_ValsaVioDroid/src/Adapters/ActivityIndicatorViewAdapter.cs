/*
 * Turns a boolean busy flag into paired ShowLoading and HideLoading calls on the injected dialogs
 * service.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Droid.Adapters
{
    /// <summary>
    /// Shows the running state as the dialogs' loading indicator; setting the same value twice
    /// does nothing.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ActivityIndicatorViewAdapter : IActivityIndicatorViewAdapter
    {
        private readonly IExtendedUserDialogs _dialogs;
        /// <summary>
        /// Starts false, so setting false before any true makes no call at all.
        /// </summary>
        private bool _isRunning;

        public ActivityIndicatorViewAdapter(IExtendedUserDialogs dialogs)
        {
            _dialogs = dialogs;
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                // Without this guard, setting true twice would call ShowLoading twice, and setting
                // false while already false would still call HideLoading.
                if (_isRunning == value)
                {
                    return;
                }

                // The field changes before the dialog call, so a read of IsRunning made during
                // ShowLoading or HideLoading already gives the new value.
                _isRunning = value;
                if (value)
                {
                    _dialogs.ShowLoading();
                }
                else
                {
                    _dialogs.HideLoading();
                }
            }
        }
    }
}
