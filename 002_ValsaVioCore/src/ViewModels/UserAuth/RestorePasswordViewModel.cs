/*
 * Backs the password-reset screen. Prepare receives the login typed on the login screen, and the
 * user can edit it. RestoreAsync checks that it is not empty, marks the model busy and asks the
 * auth service to reset the password. On success it shows any message the service returned and
 * closes the screen; on failure it clears the busy flag and shows a localized error containing the
 * service's message.
 */
using Microsoft.Extensions.Logging;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using ValsaVio.Core.Adapters;
using ValsaVio.Core.Localization;
using ValsaVio.Core.Models.Device;
using ValsaVio.Core.Services.UserAuth;

using System.Threading.Tasks;
using System.Windows.Input;

namespace ValsaVio.Core.ViewModels.UserAuth
{
    
    [Preserve(AllMembers = true)]
    public class RestorePasswordViewModel : ViewModelBase<string>
    {
        private readonly IUserAuthService _userAuthService;

        private ICommand _restoreCommand;

        private string _login;

        #region Getters and Setters

        public ICommand RestoreCommand
        {
            get
            {
                // Created once; MvxAsyncCommand awaits RestoreAsync.
                return _restoreCommand ??= new MvxAsyncCommand(RestoreAsync);
            }
        }

        public string Login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        #endregion

        public RestorePasswordViewModel(ILocaleAdapter localeAdapter, 
                                        IDeviceInfoAdapter deviceInfoAdapter, 
                                        IExtendedUserDialogs dialogs,
                                        IMvxNavigationService navigationService,
                                        IUserAuthService userAuthService,
                                        ILoggerFactory loggerFactory) : 
            base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
        }

        /// <summary>
        /// Writes the field directly with no change notification; this runs before the view is
        /// bound.
        /// </summary>
        public override void Prepare(string parameter)
        {
            _login = parameter;
        } 

        private async Task RestoreAsync()
        {
            if (string.IsNullOrEmpty(Login))
            {
                ShowError(Resources["RestorePasswordPageErrorEmptyLogin"]);
                return;
            }

            // Left true on success because the screen closes; it is reset only on failure so the
            // user can retry.
            IsBusy = true;
            var (success, errorMessage) = await _userAuthService.ResetPasswordAsync(Login);
            
            if (success)
            {
                // On success the service's text is treated as an informational message, not an
                // error.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ShowMessage(errorMessage);
                }

                await CloseAsync();
            }
            else
            {
                IsBusy = false;
                ShowError(string.Format(Resources["RestorePasswordPageErrorFailed"], errorMessage));
            }
        }
    }
}
