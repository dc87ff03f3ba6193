using System;
using System.Drawing;
using Acr.UserDialogs;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class UserDialogsExtensions
    {
        /// <summary>
        /// An error toast: the same toast as an informational message, on a red background and
        /// with the toast's default duration.
        /// </summary>
        public static IDisposable ErrorToast(this IUserDialogs dialogs, string message)
        {
            return dialogs.Toast(new ToastConfig(message)
            {
                BackgroundColor = Color.Red
            });
        }
    }
}
