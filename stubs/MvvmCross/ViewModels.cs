// Stand-in for MvvmCross 8 (core): MvvmCross.ViewModels — property notification, the view model
// lifecycle, the view model loader, requests and bundles, the application and its app start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    /// <summary>Raises PropertyChanged on the calling thread; the returned tasks are already complete.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "") =>
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // MvvmCross by default passes this event to the UI thread through its main-thread
            // dispatcher, while here listeners run synchronously before the call returns.
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }

        /// <summary>An empty property name tells listeners that every property changed.</summary>
        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        /// <summary>Stores the value and raises the change; false (and nothing raised) when equal.</summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        Task Initialize();
        /// <summary>Set by the loader: the running (not awaited) Initialize().</summary>
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>Set by result navigation; completed with the value given to Close(vm, result).</summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public MvxNotifyTask InitializeTask { get; set; }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected IMvxNavigationService NavigationService { get; }

        protected ILoggerFactory LoggerFactory { get; }

        /// <summary>A logger named after the view model's type; a no-op logger without a factory.</summary>
        protected ILogger Log { get; }

        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            LoggerFactory = logFactory;
            NavigationService = navigationService;
            Log = logFactory?.CreateLogger(GetType().FullName) ?? NullLogger.Instance;
        }
    }

    public class MvxViewModelRequest
    {
        public Type ViewModelType { get; set; }

        /// <summary>The view model the view is to bind to (set by the navigation service).</summary>
        public IMvxViewModel ViewModelInstance { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }

        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            PresentationValues = presentationBundle?.Data;
        }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle presentationBundle = null) : base(typeof(TViewModel), presentationBundle)
        {
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public IDictionary<string, string> Data { get; }

        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Builds the requested view model through the container (or takes request.ViewModelInstance),
    /// calls Prepare(param) for the parameter overload, then starts Initialize() (kept in InitializeTask).
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _ioCProvider;

        public MvxViewModelLoader(IMvxIoCProvider ioCProvider)
        {
            _ioCProvider = ioCProvider;
        }

        /// <summary>
        /// This stub ignores savedState and navigationArgs, whereas MvvmCross uses a non-null
        /// savedState to reload the view model's state during the lifecycle.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            return RunLifecycle(Construct(request));
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var viewModel = Construct(request);
            ((IMvxViewModel<TParameter>)viewModel).Prepare(param);
            return RunLifecycle(viewModel);
        }

        private IMvxViewModel Construct(MvxViewModelRequest request) =>
            request.ViewModelInstance ?? (IMvxViewModel)(_ioCProvider ?? Mvx.IoCProvider).IoCConstruct(request.ViewModelType);

        private static IMvxViewModel RunLifecycle(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
            return viewModel;
        }
    }

    /// <summary>
    /// Watches a task started without awaiting: its exception is kept in Exception and passed to
    /// onException, never thrown to the caller.
    /// </summary>
    public sealed class MvxNotifyTask : MvxNotifyPropertyChanged
    {
        public Task Task { get; }

        public Task TaskCompleted { get; }

        public Exception Exception { get; private set; }

        public bool IsCompleted => Task.IsCompleted;

        public bool IsFaulted => Task.IsFaulted;

        private MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Task = task;
            TaskCompleted = WatchAsync(onException);
        }

        private async Task WatchAsync(Action<Exception> onException)
        {
            try
            {
                await Task;
            }
            catch (Exception exception)
            {
                Exception = exception;
                onException?.Invoke(exception);
            }
            await RaiseAllPropertiesChanged();
        }

        public static MvxNotifyTask Create(Func<Task> task, Action<Exception> onException = null)
        {
            Task started;
            try
            {
                started = task();
            }
            catch (Exception exception)
            {
                started = System.Threading.Tasks.Task.FromException(exception);
            }
            return Create(started, onException);
        }

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null) => new MvxNotifyTask(task, onException);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        /// <summary>Registers the app's services and its app start; called once by the setup.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Registers TMvxAppStart as the lazy IMvxAppStart singleton.</summary>
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }
        /// <summary>Starts StartAsync without waiting for it.</summary>
        void Start(object hint = null);
        Task StartAsync(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted { get; private set; }

        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        public void Start(object hint = null) => _ = StartAsync(hint);

        /// <summary>
        /// Each call here navigates again and never asks Application to start up, whereas
        /// MvvmCross's app start runs only once and calls the application's startup before the
        /// first navigation.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            await NavigateToFirstViewModel(hint);
            IsStarted = true;
        }

        protected virtual Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate<TViewModel>();
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxViewModelByNameLookup
    {
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxChildViewModelCache
    {
    }
}
