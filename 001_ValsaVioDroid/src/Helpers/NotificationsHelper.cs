using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross;
using ValsaVio.Core.Localization;

namespace ValsaVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class NotificationsHelper
    {
        public const string SyncChannelId = "sync";

        /// <summary>
        /// Registers the channel that sync notifications are posted to. Channels exist from API 26
        /// (Oreo); registering an existing channel again only updates its name and description.
        /// </summary>
        public static void Init()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(SyncChannelId, AppStrings.NotificationChannelSync, NotificationImportance.Default)
            {
                Description = AppStrings.NotificationChannelDescriptionSync
            };
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(channel);
        }
    }
}
