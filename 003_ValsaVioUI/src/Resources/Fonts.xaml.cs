/*
 * Backs a XAML-defined resource dictionary of fonts, loading its compiled markup when constructed.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Resources
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class Fonts : ResourceDictionary
    {
        public Fonts()
        {
            // Without this call the entries declared in the XAML are never added.
            InitializeComponent();
        }
    }
}
