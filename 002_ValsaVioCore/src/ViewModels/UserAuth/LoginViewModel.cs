/*
 * Backs the login screen. Initialize fills login, password and the save-login choice from the
 * settings adapter. IsLoginEnabled is derived from Login, Password and IsBusy, so each of their
 * setters raises its change. LogInAsync validates the fields, marks the model busy and calls the
 * auth service with ShouldSaveLogin and Handle_PickDomain as a callback for choosing among
 * domains. On success it navigates to MainViewModel; on failure it shows a localized error.
 * ForgotCommand opens RestorePasswordViewModel with the current login unless a login is in
 * progress.
 */
using Microsoft.Extensions.Logging;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Localization;
using ValsaVio.Core.Models.Device;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.Core.ViewModels.Main;

using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ValsaVio.Core.ViewModels.UserAuth
{
    
    [Preserve(AllMembers = true)]
    public class LoginViewModel : ViewModelBase
    {
        private readonly IUserAuthService _userAuthService;
        private readonly ISettingsAdapter _settingsAdapter;

        /// <summary>
        /// Both commands are built on first read and then cached by ??=.
        /// </summary>
        private ICommand _logInCommand;

        private ICommand _forgotCommand;


        private string _login;

        private string _password;

        private bool _shouldSaveLogin;

        #region Getters and Setters

        public ICommand LogInCommand
        {
            get
            {
                // MvxAsyncCommand awaits LogInAsync.
                return _logInCommand ??= new MvxAsyncCommand(LogInAsync);
            }
        }

        public ICommand ForgotCommand
        {
            get
            {
                // MvxCommand with an async lambda: the navigation is not awaited by the command,
                // and the IsBusy check in RestorePasswordAsync is the only guard.
                return _forgotCommand ??= new MvxCommand(async () => await RestorePasswordAsync());
            }
        }

        public string Login
        {
            get { return _login; }
            set
            {
                SetProperty(ref _login, value);
                // Raised by hand because IsLoginEnabled has no backing field of its own.
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        public bool ShouldSaveLogin
        {
            get => _shouldSaveLogin;
            set => SetProperty(ref _shouldSaveLogin, value);
        }

        /// <summary>
        /// Overridden only so that a change to the busy flag also refreshes IsLoginEnabled.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        /// <summary>
        /// For example, Login "anna" with Password "" gives false, and both filled while IsBusy is
        /// true also gives false.
        /// </summary>
        public bool IsLoginEnabled => !IsBusy 
                                      && !string.IsNullOrEmpty(Login) 
                                      && !string.IsNullOrEmpty(Password);

        #endregion

        public LoginViewModel(ILocaleAdapter localeAdapter, 
                              IDeviceInfoAdapter deviceInfoAdapter, 
                              IUserAuthService userAuthService,
                              ISettingsAdapter settingsAdapter,
                              IExtendedUserDialogs dialogs,
                              IMvxNavigationService navigationService,
                              ILoggerFactory loggerFactory) : 
            base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
            _settingsAdapter = settingsAdapter;

            // Default used until Initialize replaces it with the stored UsePermanentSettings
            // value.
            _shouldSaveLogin = true;
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so the bound view and
        /// IsLoginEnabled are notified of the loaded values.
        /// </summary>
        public override Task Initialize()
        {
            Login = _settingsAdapter.Login;
            Password = _settingsAdapter.Password;

            ShouldSaveLogin = _settingsAdapter.UsePermanentSettings;
            return base.Initialize();
        }

        /// <summary>
        /// The empty-field checks give specific messages and stop before the service call or the
        /// busy flag is touched.
        /// </summary>
        private async Task LogInAsync()
        {
            if (string.IsNullOrEmpty(Login))
            {
                ShowError(Resources["LoginPageErrorEmptyLogin"]);
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                ShowError(Resources["LoginPageErrorEmptyPassword"]);
                return;
            }

            IsBusy = true;

            // The service returns a success flag and an error message, and may call
            // Handle_PickDomain when it needs the user to choose a domain.
            var (success, errorMessage) = await _userAuthService.LogInAsync(Login, Password, ShouldSaveLogin, Handle_PickDomain);
            if (success)
            {
                await NavigateAsync<MainViewModel>();
            }
            else if (!string.IsNullOrEmpty(errorMessage))
            {
                ShowError(string.Format(Resources["LoginPageErrorCannotLogIn"], errorMessage));
            }
            
            // Reached after both paths, including after navigating to MainViewModel has completed.
            IsBusy = false;
        }

        /// <summary>
        /// Shows the given items in an action sheet with a localized title and cancel button, and
        /// no destructive button, and returns what the dialog returns.
        /// </summary>
        public async Task<string> Handle_PickDomain(System.Collections.Generic.IEnumerable<string> items)
        {
            return await Dialogs.ActionSheetAsync(Resources["LoginPageTitlePickDomain"],
                                                  Resources["LoginPageButtonCancel"],
                                                  null,
                                                  null,
                                                  items.ToArray());
        }

        /// <summary>
        /// Does nothing while a login is running; otherwise passes the current Login, which may be
        /// empty, as the parameter for RestorePasswordViewModel.Prepare.
        /// </summary>
        private Task RestorePasswordAsync()
        {
            if (IsBusy)
            {
                return Task.CompletedTask;
            }

            return NavigationService.Navigate<RestorePasswordViewModel, string>(Login);
        }
    }
}
