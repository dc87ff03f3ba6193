/*
 * Hosts the login form for LoginViewModel and sizes it to the page; Handle_LoginCompleted moves
 * focus to the password entry, and Handle_PasswordCompleted runs the view model's log-in command.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.UserAuth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.UserAuth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = true, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            // Leaves 24 units of margin but caps at 320: a 300-wide page gives 276, a 500-wide
            // page gives 320.
            gridLoginForm.WidthRequest = Math.Min(width - 24, 320);

            base.OnSizeAllocated(width, height);
        }

        public void Handle_LoginCompleted(object sender, EventArgs e)
        {
            entryPassword.Focus();
        }

        private void Handle_PasswordCompleted(object sender, EventArgs e)
        {
            // The command receives no parameter.
            ViewModel.LogInCommand.Execute(null);
        }
    }
}
