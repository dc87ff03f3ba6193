/*
 * Code-behind for a restore-password page, shown wrapped in a navigation page, that caps the
 * form's width and runs the view model's restore command on completion.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.UserAuth;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.UserAuth
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class RestorePasswordPage : MvxContentPage<RestorePasswordViewModel>
    {
        public RestorePasswordPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Keeps a 12-unit margin each side but caps at 320: width 400 gives 320, width 300
            // gives 276.
            gridLoginForm.WidthRequest = Math.Min(width - 24, 320);

            base.OnSizeAllocated(width, height);
        }

        private void Handle_Completed(object sender, EventArgs e)
        {
            // Runs the restore command with a null parameter.
            ViewModel.RestoreCommand.Execute(null);
        }
    }
}
