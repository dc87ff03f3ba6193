/*
 * Loads the header's XAML layout, then asks the device info adapter from the MvvmCross container
 * whether the OS is Android Lollipop or newer, and if so raises the top box's height request.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaVio.Core.Models.Device;

namespace ValsaVio.UI.Pages.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MainMenuHeaderView : StackLayout
    {
        public MainMenuHeaderView()
        {
            this.InitializeComponent();

            var deviceInfoAdapter = Mvx.IoCProvider.Resolve<Core.Adapters.IDeviceInfoAdapter>();

            // On any other OS the box keeps the height set in XAML.
            if (deviceInfoAdapter.OSInfo.IsAndroidLollipopOrNewer())
            {
                boxViewTop.HeightRequest = 40;
            }
        }
    }
}
