// Stands in for Mono.Android's Android.App: Application, Activity (the lifecycle the host drives
// through the Perform* calls, as Android's ActivityThread would), the manifest attributes, the
// dialogs a window shows (AlertDialog, ProgressDialog), kept in Dialog.Showing for the host, and
// notification channels.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool ResizeableActivity { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
    }

    public class Application : global::Android.Content.Context
    {
        private static Application _current;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            _current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _current = this;
        }

        /// <summary>The process's application object, set when it is constructed.</summary>
        public static global::Android.Content.Context Context => _current;

        public static System.Threading.SynchronizationContext SynchronizationContext => Looper.MainLooper?.SynchronizationContext;

        public override global::Android.Content.Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in _current?._callbacks.ToArray() ?? Array.Empty<IActivityLifecycleCallbacks>())
            {
                call(callback);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : global::Android.Content.Context
    {
        public Application Application => (Application)Application.Context;

        public bool IsFinishing { get; private set; }

        public bool IsResumed { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Unhandled back press: the activity finishes (the app leaves the screen).</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only marks the activity as finishing. Android's Finish goes on to pause, stop and
        /// destroy the activity, but here no lifecycle call follows unless the host makes it.
        /// </summary>
        public virtual void Finish() => IsFinishing = true;

        public void RunOnUiThread(Action action)
        {
            // With no main looper, the action runs at once on the calling thread. On Android the
            // main looper always exists, so a call from another thread is always posted.
            if (Looper.MainLooper == null || Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        // What Android's activity thread calls; the host plays that part.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        public void PerformStart()
        {
            OnStart();
            Application.Dispatch(c => c.OnActivityStarted(this));
        }

        public void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }

        public void PerformResume()
        {
            OnResume();
            IsResumed = true;
            Application.Dispatch(c => c.OnActivityResumed(this));
        }

        public void PerformPause()
        {
            IsResumed = false;
            OnPause();
            Application.Dispatch(c => c.OnActivityPaused(this));
        }

        public void PerformStop()
        {
            OnStop();
            Application.Dispatch(c => c.OnActivityStopped(this));
        }

        public void PerformDestroy()
        {
            OnDestroy();
            Application.Dispatch(c => c.OnActivityDestroyed(this));
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>The item index, or -1 (positive), -2 (negative), -3 (neutral button).</summary>
        public int Which { get; }
    }

    public class Dialog : Java.Lang.Object
    {
        private static readonly List<Dialog> Shown = new List<Dialog>();

        /// <summary>The dialogs on screen, the topmost last.</summary>
        public static IReadOnlyList<Dialog> Showing
        {
            get { lock (Shown) { return Shown.ToArray(); } }
        }

        public bool IsShowing
        {
            get { lock (Shown) { return Shown.Contains(this); } }
        }

        public bool Cancelable { get; set; } = true;

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public virtual void Show()
        {
            lock (Shown)
            {
                Shown.Remove(this);
                Shown.Add(this);
            }
        }

        public virtual void Dismiss()
        {
            bool removed;
            lock (Shown)
            {
                removed = Shown.Remove(this);
            }
            if (removed)
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>What the back key does to a cancelable dialog.</summary>
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>Removes every dialog (a new process starts with a clean screen).</summary>
        public static void DismissAll()
        {
            foreach (var dialog in Showing)
            {
                dialog.Dismiss();
            }
        }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        private readonly List<(string Text, int Which)> _choices = new List<(string, int)>();
        private EventHandler<DialogClickEventArgs> _itemHandler;
        private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> _buttonHandlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>The texts the user can tap: the items, then the buttons.</summary>
        public IReadOnlyList<string> Choices => _choices.Select(c => c.Text).ToArray();

        /// <summary>A tap on one of <see cref="Choices"/>: runs its handler and closes the dialog.</summary>
        public bool Choose(string text)
        {
            var index = _choices.FindIndex(c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                return false;
            }
            var which = _choices[index].Which;
            // The dialog is dismissed before the click handler runs, so the handler sees it
            // closed. Android calls the listener first and dismisses afterwards.
            Dismiss();
            var handler = which >= 0 ? _itemHandler : _buttonHandlers[which];
            handler?.Invoke(this, new DialogClickEventArgs(which));
            return true;
        }

        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();
            private (string Text, EventHandler<DialogClickEventArgs> Handler)? _positive, _negative, _neutral;
            private string[] _items;

            /// <summary>
            /// The context is ignored; Android's builder uses it to theme and inflate the dialog.
            /// </summary>
            public Builder(global::Android.Content.Context context)
            {
            }

            public Builder SetTitle(string title) { _dialog.Title = title; return this; }

            public Builder SetMessage(string message) { _dialog.Message = message; return this; }

            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _dialog._itemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _positive = (text, handler); return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _negative = (text, handler); return this; }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _neutral = (text, handler); return this; }

            public AlertDialog Create()
            {
                // Every Create call rebuilds and returns the same dialog object, whereas Android's
                // Create builds a new dialog each time.
                _dialog._choices.Clear();
                for (var i = 0; i < (_items?.Length ?? 0); i++)
                {
                    _dialog._choices.Add((_items[i], i));
                }
                // Android lays the buttons out as neutral, negative, positive.
                foreach (var (button, which) in new[] { (_neutral, ButtonNeutral), (_negative, ButtonNegative), (_positive, ButtonPositive) })
                {
                    if (button.HasValue && !string.IsNullOrEmpty(button.Value.Text))
                    {
                        _dialog._choices.Add((button.Value.Text, which));
                        _dialog._buttonHandlers[which] = button.Value.Handler;
                    }
                }
                return _dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>A modal busy indicator with a message (deprecated on Android, still working).</summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(global::Android.Content.Context context)
        {
            // Starts not cancelable, whereas Android's ProgressDialog is cancelable unless set
            // otherwise.
            Cancelable = false;
        }

        public void SetMessage(string message) => Message = message;
    }

    /// <summary>Follows the activity lifecycle to know the activity on top (what plugins call the current activity).</summary>
    public sealed class CurrentActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public Activity Current { get; private set; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Current = activity;
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityResumed(Activity activity) => Current = activity;
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity)
        {
            if (Current == activity)
            {
                Current = null;
            }
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Keyed by channel id. A repeat create replaces the stored channel whole, importance
        /// included, whereas Android changes only a few fields, such as name and description, of a
        /// channel that already exists.
        /// </summary>
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public IList<NotificationChannel> NotificationChannels => _channels.Values.ToList();

        /// <summary>Creating a channel that exists again only updates it, as on a device.</summary>
        public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;
    }
}
