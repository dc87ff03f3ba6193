// Stands in for MvvmCross.Forms 8 (MvvmCross.Forms.Core): the Forms application base the app's
// App.xaml derives from.
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    /// <summary>The Forms application of an MvvmCross app; its MainPage is set by the page presenter.</summary>
    public class MvxFormsApplication : Application
    {
    }
}
