/*
 * Backs the master pane of a flyout layout: tapping a menu entry asks the view model to activate
 * that entry and then hides the flyout, and resuming the app reruns the menu refresh command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Services;
using ValsaVio.Core.ViewModels.Main;
using ValsaVio.UI.Views;

namespace ValsaVio.UI.Pages.Main
{
	[Preserve(AllMembers = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Master, WrapInNavigationPage = false)]
	public partial class MainMenuPage : MvxContentPage<MainMenuViewModel>, IAppLifecycleObserver
	{
		public MainMenuPage ()
		{
			InitializeComponent ();
		}

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection below fires this handler again with null, and this return
			// ends that second pass.
			if (e.SelectedItem == null)
			{
				return;
			}
			var selectedItem = e.SelectedItem;
			((ListView)sender).SelectedItem = null;

			if (selectedItem is MainMenuItemViewModel menuItem)
			{
				ViewModel.ActivateMenuItem(menuItem.Type, true);
				var mainPage = (Parent as FlyoutPage);
				if (mainPage != null)
				{
					mainPage.IsPresented = false;
				}
			}
		}

		public void OnResume()
		{
			ViewModel.RefreshMenuCommand.Execute();
		}

		public void OnSleep()
		{
		}

		public void OnStart()
		{

		}
	}
}
