/*
 * Backs a XAML-defined resource dictionary of colors, loading its compiled markup when
 * constructed.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Resources
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            // Without this call the entries declared in the XAML are never added.
            InitializeComponent();
        }
    }
}
