using MvvmCross;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.UserAuth
{
    /// <summary>
    /// Marked so the linker keeps it. It handles login, logout, password reset and domain change.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IUserAuthService
    {
        bool IsAuthenticated { get; }
        /// <summary>
        /// pickerFunc is given the available choices and returns the one selected.
        /// </summary>
        Task<(bool IsUserLoggedIn, string ErrorMessage)> LogInAsync(string login, string password, bool permanentLogin, System.Func<IEnumerable<string>, Task<string>> pickerFunc);
        Task<bool> LogOutAsync();
        Task<(bool IsSuccess, string ErrorMessage)> ResetPasswordAsync(string email);
        /// <summary>
        /// Returns the newly selected domain, or the error that kept the old one; both are null when
        /// the user cancelled.
        /// </summary>
        Task<(string Domain, string Error)> UpdateDomainAsync(System.Func<IEnumerable<string>, Task<string>> pickerFunc);
    }
}
