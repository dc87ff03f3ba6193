// Stands in for the Android half of Acr.UserDialogs 7: UserDialogs.Init/Instance and
// UserDialogsImpl, which shows action sheets as AlertDialogs (answered by a tap on an item or the
// cancel button), loading as a ProgressDialog and toasts as Android toasts, on the top activity.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static CurrentActivityTracker _tracker;

        public static IUserDialogs Instance { get; set; }

        public static void Init(Application application)
        {
            if (_tracker != null)
            {
                application.UnregisterActivityLifecycleCallbacks(_tracker);
            }
            _tracker = new CurrentActivityTracker();
            application.RegisterActivityLifecycleCallbacks(_tracker);
            Instance = new UserDialogsImpl(() => _tracker.Current);
        }
    }

    public class UserDialogsImpl : IUserDialogs
    {
        private ProgressDialog _loading;

        public UserDialogsImpl(Func<Activity> getTopActivity)
        {
            TopActivityFunc = getTopActivity;
        }

        protected Func<Activity> TopActivityFunc { get; }

        /// <summary>
        /// The buttons (then the destructive text) as items, cancel as the negative button; back
        /// or the token's cancellation answer with the cancel text.
        /// </summary>
        public virtual Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var items = destructive == null ? buttons : buttons.Concat(new[] { destructive }).ToArray();
            AlertDialog dialog = null;
            var activity = TopActivityFunc();
            activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity)
                    .SetTitle(title)
                    .SetItems(items, (s, e) => result.TrySetResult(items[e.Which]));
                if (cancel != null)
                {
                    builder.SetNegativeButton(cancel, (s, e) => result.TrySetResult(cancel));
                }
                dialog = builder.Create();
                dialog.CancelEvent += (s, e) => result.TrySetResult(cancel);
                dialog.Show();
            });
            cancelToken?.Register(() => activity.RunOnUiThread(() =>
            {
                dialog?.Dismiss();
                result.TrySetResult(cancel);
            }));
            return result.Task;
        }

        /// <summary>
        /// The maskType argument is ignored here and every loading view is a plain ProgressDialog.
        /// In Acr.UserDialogs the mask type sets how the loading overlay covers the screen.
        /// </summary>
        public virtual void ShowLoading(string title = null, MaskType? maskType = null)
        {
            var activity = TopActivityFunc();
            activity.RunOnUiThread(() =>
            {
                _loading?.Dismiss();
                _loading = new ProgressDialog(activity);
                _loading.SetMessage(title);
                _loading.Show();
            });
        }

        public virtual void HideLoading()
        {
            TopActivityFunc()?.RunOnUiThread(() =>
            {
                _loading?.Dismiss();
                _loading = null;
            });
        }

        public virtual IDisposable Toast(ToastConfig config)
        {
            var activity = TopActivityFunc();
            var toast = Android.Widget.Toast.MakeText(activity, config.Message, config.Duration > TimeSpan.FromSeconds(2) ? ToastLength.Long : ToastLength.Short);
            toast.BackgroundColor = config.BackgroundColor;
            activity.RunOnUiThread(toast.Show);
            return new Hide(() => activity.RunOnUiThread(toast.Cancel));
        }

        private sealed class Hide : IDisposable
        {
            private readonly Action _hide;

            public Hide(Action hide)
            {
                _hide = hide;
            }

            public void Dispose() => _hide();
        }
    }
}
