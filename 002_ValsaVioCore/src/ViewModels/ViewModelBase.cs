/*
 * Base classes for the app's view models. They hold the locale, device-info and dialog adapters,
 * the localized resources built from the locale adapter, and a busy flag. They also call the
 * overridable PostInitialize hook once per instance, from Initialize on iOS and from the first
 * ViewAppearing on Android. The generic variants add an abstract Prepare for navigation
 * parameters. The result variant closes with a result, cancels a pending result when its view is
 * destroyed for good, and makes the parameterless CloseAsync close with a null result.
 */
using Acr.UserDialogs;

using Microsoft.Extensions.Logging;

using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Localization;
using ValsaVio.Core.Models.Device;

using System.Threading;
using System.Threading.Tasks;

namespace ValsaVio.Core.ViewModels
{
    
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase : MvxNavigationViewModel
    {
        private readonly ILocaleAdapter _localeAdapter;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IExtendedUserDialogs _dialogs;
        private readonly LocalizedResources _resources;
        /// <summary>
        /// Ensures PostInitialize runs at most once, although ViewAppearing fires on every
        /// appearance.
        /// </summary>
        private bool _isPostInitialized;
        private bool _isBusy;
        
        /// <summary>
        /// Taken from the device adapter when one is given; otherwise it keeps the enum's default
        /// value.
        /// </summary>
        protected OSType OSType { get; }
        
        /// <summary>
        /// Throws when the adapter was not supplied, so a missing dependency shows up at the point
        /// of use rather than as a null reference later.
        /// </summary>
        protected ILocaleAdapter LocaleAdapter => _localeAdapter ?? throw new System.InvalidOperationException("ILocaleAdapter is not initialized in this ViewModel");

        public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter ?? throw new System.InvalidOperationException("IDeviceInfoAdapter is not initialized in this ViewModel");

        /// <summary>
        /// Unlike the other accessors this returns null when no dialogs were supplied, so ShowError
        /// and ShowMessage need a model built with dialogs.
        /// </summary>
        public IExtendedUserDialogs Dialogs => _dialogs;

        public LocalizedResources Resources => _resources ?? throw new System.InvalidOperationException("LocalizedResources is not initialized in this ViewModel");

        public virtual bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        /// <summary>
        /// The shorter constructors pass null for dialogs, navigation service and logger factory.
        /// </summary>
        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter) 
            : this(localeAdapter, deviceInfoAdapter, null, null, null)
        {
        }

        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, ILoggerFactory loggerFactory) 
            : this(localeAdapter, deviceInfoAdapter, null, null, loggerFactory)
        {
        }

        protected ViewModelBase(ILocaleAdapter localeAdapter,
                                IDeviceInfoAdapter deviceInfoAdapter,
                                IExtendedUserDialogs? dialogs,
                                IMvxNavigationService? navigationService,
                                ILoggerFactory? loggerFactory) :
            base(loggerFactory, navigationService)
        {
            _localeAdapter = localeAdapter;
            _deviceInfoAdapter = deviceInfoAdapter;

            _dialogs = dialogs;

            // Both adapters may be null, and the derived values are then left unset.
            if (deviceInfoAdapter != null)
            {
                OSType = _deviceInfoAdapter.OSInfo.Type;
            }

            if (localeAdapter != null)
            {
                _resources = new LocalizedResources(localeAdapter);
            }
        }

        /// <summary>
        /// A null array does nothing; RaisePropertiesChanged("A", "B") raises two separate
        /// notifications in that order.
        /// </summary>
        protected void RaisePropertiesChanged(params string[] properties)
        {
            if (properties != null)
            {
                foreach (string propertyName in properties)
                {
                    RaisePropertyChanged(propertyName);
                }
            }
        }
        
        protected void ShowError(string message)
        {
            Dialogs.ErrorToast(message);
        }

        /// <summary>
        /// Shows a non-error toast that stays for 2.5 seconds.
        /// </summary>
        protected void ShowMessage(string message)
        {
            Dialogs.Toast(new ToastConfig(message)
            {
                Duration = System.TimeSpan.FromSeconds(2.5)
            });
        }

        /// <summary>
        /// On iOS the hook starts from Initialize; its task is discarded, so Initialize does not
        /// wait for it.
        /// </summary>
        public override Task Initialize()
        {
            if (OSType is OSType.iOS && !_isPostInitialized)
            {
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            return base.Initialize();
        }

        /// <summary>
        /// On Android the hook starts the first time the view appears, again without being awaited.
        /// </summary>
        public override void ViewAppearing()
        {
            if (OSType == OSType.Android && !_isPostInitialized)
            {
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            base.ViewAppearing();
        }

        /// <summary>
        /// The default does nothing; a completed Task&lt;bool&gt; also serves as a Task.
        /// </summary>
        public virtual Task PostInitialize()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Navigates without a parameter or presentation bundle.
        /// </summary>
        protected Task NavigateAsync<TViewModel>() where TViewModel : IMvxViewModel
        {
            return NavigationService.Navigate<TViewModel>(null, default);
        }

        protected Task NavigateAsync<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>
        {
            return NavigationService.Navigate<TViewModel, TParameter>(param, presentationBundle, default);
        }

        /// <summary>
        /// Completes with the result the target view model closes with.
        /// </summary>
        protected Task<TResult> NavigateAsync<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
            where TResult : class
        {
            return NavigationService.Navigate<TViewModel, TParameter, TResult>(param, presentationBundle, cancellationToken);
        }
        
        /// <summary>
        /// Virtual so that the result base can close with a result instead.
        /// </summary>
        protected virtual Task<bool> CloseAsync()
        {
            return NavigationService.Close(this);
        }
    }
    
    /// <summary>
    /// Adds an abstract Prepare that receives the navigation parameter before Initialize.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase<TParameter> : ViewModelBase, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
        
        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter) 
            : this(localeAdapter, deviceInfoAdapter, null, null, null)
        {
        }

        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, ILoggerFactory loggerFactory) 
            : this(localeAdapter, deviceInfoAdapter, null, null, loggerFactory)
        {
        }
        
        /// <summary>
        /// Supplies navigation but no dialogs or logger factory.
        /// </summary>
        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IMvxNavigationService navigationService)
            : base(localeAdapter, deviceInfoAdapter, null, navigationService, null)
        {
        }
        
        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs? dialogs, IMvxNavigationService? navigationService, ILoggerFactory? loggerFactory) 
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }
    }
    
    /// <summary>
    /// Combines a typed navigation parameter with a typed result.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class ViewModelBase<TParameter, TResult> : ViewModelResultBase<TResult>, IMvxViewModel<TParameter, TResult>
        where TResult : class
    {
        public abstract void Prepare(TParameter parameter);

        protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs? dialogs, IMvxNavigationService? navigationService, ILoggerFactory? loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }
    }
    
    /// <summary>
    /// A view model that returns a TResult to whoever navigated to it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class ViewModelResultBase<TResult> : ViewModelBase, IMvxViewModelResult<TResult>
        where TResult : class
    {
        /// <summary>
        /// Completed with the result when the model closes, and awaited by the navigating caller.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; } = null;

        protected ViewModelResultBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs? dialogs, IMvxNavigationService? navigationService, ILoggerFactory? loggerFactory) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
        }

        /// <summary>
        /// When the view is finishing and the result is still pending and not faulted, the source
        /// is cancelled so the caller does not wait forever. A non-finishing destroy keeps the
        /// result pending.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                if (CloseCompletionSource?.Task.IsCompleted == false &&
                    !CloseCompletionSource.Task.IsFaulted)
                {
                    CloseCompletionSource?.TrySetCanceled();
                }
            }

            base.ViewDestroy(viewFinishing);
        }
        
        /// <summary>
        /// Closing without an argument passes default(TResult), which is null because TResult is a
        /// class.
        /// </summary>
        protected override Task<bool> CloseAsync()
        {
            return CloseAsync(default);
        }

        protected virtual Task<bool> CloseAsync(TResult result)
        {
            return NavigationService.Close(this, result);
        }
    }
}
