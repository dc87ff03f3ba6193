using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.Dialogs;

namespace ValsaVio.Droid.Adapters.Dialogs
{
    /// <summary>
    /// Acr's Android dialogs, shown on the activity the delegate returns at call time, plus a
    /// confirm with an optional neutral button.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedUserDialogsAdapter : UserDialogsImpl, IExtendedUserDialogs
    {
        public ExtendedUserDialogsAdapter(Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }

        /// <summary>
        /// Disposing the result closes the dialog unanswered.
        /// </summary>
        public IDisposable Confirm(ExtendedConfirmConfig config) => ShowConfirm(config, null);

        /// <summary>
        /// Completes with the text of the button tapped; cancelling the token closes the dialog
        /// and cancels the task.
        /// </summary>
        public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = ShowConfirm(config, choice => result.TrySetResult(choice));
            cancelToken?.Register(() =>
            {
                dialog.Dispose();
                result.TrySetCanceled();
            });
            return result.Task;
        }

        /// <summary>
        /// OK, the neutral button (only when its text is set) and Cancel; the dialog cannot be
        /// dismissed without a choice. OnAction gets true only for OK, OnExtendedAction the text of
        /// the button tapped.
        /// </summary>
        private IDisposable ShowConfirm(ExtendedConfirmConfig config, Action<string> answered)
        {
            void Answer(string choice)
            {
                config.OnAction?.Invoke(choice == config.OkText);
                config.OnExtendedAction?.Invoke(choice);
                answered?.Invoke(choice);
            }

            var activity = TopActivityFunc();
            AlertDialog dialog = null;
            activity.RunOnUiThread(() =>
            {
                dialog = new AlertDialog.Builder(activity)
                    .SetTitle(config.Title)
                    .SetMessage(config.Message)
                    .SetCancelable(false)
                    .SetPositiveButton(config.OkText, (sender, e) => Answer(config.OkText))
                    .SetNeutralButton(config.NeutralButtonText, (sender, e) => Answer(config.NeutralButtonText))
                    .SetNegativeButton(config.CancelText, (sender, e) => Answer(config.CancelText))
                    .Show();
            });
            return new DismissOnDispose(() => activity.RunOnUiThread(() => dialog?.Dismiss()));
        }

        private sealed class DismissOnDispose : IDisposable
        {
            private readonly Action _dismiss;

            public DismissOnDispose(Action dismiss)
            {
                _dismiss = dismiss;
            }

            public void Dispose() => _dismiss();
        }
    }
}
