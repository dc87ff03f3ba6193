/*
 * Hosts the Xamarin.Forms app through MvvmCross and plugs in the app's tab and toolbar layouts.
 * Once the base activity exists, it starts notifications, the popup plugin and Raygun pulse
 * tracking.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Forms.Platforms.Android.Views;
using Mindscape.Raygun4Net;
using Rg.Plugins.Popup;

namespace ValsaVio.Droid
{
    [Activity(
        Theme = "@style/AppTheme", 
        Label = "@string/app_name", 
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, 
        LaunchMode = LaunchMode.SingleTask)]
    public class FormsActivity : MvxFormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // These layout ids must be assigned before base.OnCreate, which builds the Forms tab
            // and toolbar chrome from them.
            TabLayoutResource = Resource.Layout.LayoutTabs;
            ToolbarResource = Resource.Layout.LayoutToolbar;
            
            base.OnCreate(bundle);
            
            Helpers.NotificationsHelper.Init();
            Popup.Init(this);
            RaygunClient.Current.AttachPulse(this);
        }
    }
}
