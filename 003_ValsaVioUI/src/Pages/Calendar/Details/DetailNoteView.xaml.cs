/*
 * A stack layout whose content comes from compiled XAML markup; Preserve keeps its members through
 * linking.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class DetailNoteView : StackLayout
    {
        public DetailNoteView()
        {
            // Builds the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
