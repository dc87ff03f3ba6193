// Stand-in for Acr.UserDialogs 7 (shared part): the IUserDialogs members and config types that
// ValsaVio calls. The Android implementation (UserDialogsImpl) lives in stubs/Android.
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        /// <summary>Resolves to the text of the chosen button, or cancel/destructive text.</summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        IDisposable Toast(ToastConfig config);
    }

    public enum MaskType
    {
        Black,
        Gradient,
        Clear,
        None
    }

    public class ToastConfig
    {
        public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromSeconds(3);

        public string Message { get; set; }

        public TimeSpan Duration { get; set; } = DefaultDuration;

        /// <summary>Null: the platform's default toast colour.</summary>
        public Color? BackgroundColor { get; set; }

        public ToastConfig(string message)
        {
            Message = message;
        }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "OK";

        public string CancelText { get; set; } = "Cancel";

        /// <summary>Called with true for OK, false for Cancel.</summary>
        public Action<bool> OnAction { get; set; }
    }
}
