/*
 * A Label subclass whose look comes from compiled XAML, with all its members kept from linker
 * trimming.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class AppointmentCellView : Label
    {
        public AppointmentCellView()
        {
            // Applies the properties set in the paired XAML markup to this label.
            InitializeComponent();
        }
    }
}
