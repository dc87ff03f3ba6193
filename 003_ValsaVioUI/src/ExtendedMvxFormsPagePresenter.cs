/*
 * Adds popup pages to MvvmCross's Forms navigation. RegisterAttributeTypes maps
 * MvxPopupPagePresentationAttribute to a show action and a close action.
 * CreatePresentationAttribute gives that attribute to any view type deriving from PopupPage, so
 * navigating to such a view model reaches ShowPopupPageAsync, which builds the page and pushes it
 * on the popup stack over the main page. Closing goes through ClosePopupPageAsync, which either
 * pops a pushed page inside the top modal navigation page or dismisses the top popup.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ValsaVio.UI
{
    [Preserve(AllMembers = true)]
    public class ExtendedMvxFormsPagePresenter : MvxFormsPagePresenter
    {
        public ExtendedMvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
            : base(platformPresenter)
        {
        }

        public override void RegisterAttributeTypes()
        {
            // The base registrations come first, so the dictionary already holds the standard
            // attribute types; Add throws if the popup attribute type were already a key.
            base.RegisterAttributeTypes();

            AttributeTypesToActionsDictionary.Add(typeof(MvxPopupPagePresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowPopupPageAsync(view, (MvxPopupPagePresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePopupPageAsync(viewModel, (MvxPopupPagePresentationAttribute)attribute),
            });
        }

        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            var typeInfo = viewType.GetTypeInfo();
            // IsSubclassOf is false for PopupPage itself, so only derived page types get the popup
            // attribute; every other view type falls through to the base choice.
            if (typeInfo.IsSubclassOf(typeof(PopupPage)))
            {
                Mvx.IoCProvider.GetSingleton<Microsoft.Extensions.Logging.ILoggerFactory>()
                     .CreateLogger<MvxBasePresentationAttribute>().LogTrace("PresentationAttribute not found for " + viewModelType.Name + ". Assuming ContentPage presentation");
                var attribute = new MvxPopupPagePresentationAttribute();
                attribute.ViewType = viewType;
                attribute.ViewModelType = viewModelType;
                return attribute;
            }

            return base.CreatePresentationAttribute(viewModelType, viewType);
        }

        private async Task<bool> ShowPopupPageAsync(Type view, MvxPopupPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            try
            {
                var createdPage = await CloseAndCreatePage(view, request, attribute, false, true, true);

                if (FormsApplication.MainPage == null)
                // create a dummy mainpage as this will create a navigation stack required for popup page animation
                {
                    FormsApplication.MainPage = new NavigationPage(new ContentPage() { Title = "ContentPage" });
                }

                // A created page that is not a PopupPage is not shown, yet the method still
                // reports true.
                if (createdPage is PopupPage popupPage)
                {
                    await FormsApplication.MainPage.Navigation.PushPopupAsync(popupPage, attribute.Animated);
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }


        private async Task<bool> ClosePopupPageAsync(IMvxViewModel viewModel, MvxPopupPagePresentationAttribute attribute)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // Priority to navigation[pop] over popup[dismiss].
            if (FormsApplication.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage page && page.Navigation.NavigationStack.Count > 1)
            {
                // Example: a popup that has pushed a second page into a modal navigation page sees
                // a stack count of 2, so this pops back to the first page and leaves the popup
                // open.
                await page.Navigation.PopAsync();
            }
            else
            {
                // Otherwise the topmost popup is removed, whichever view model it belongs to.
                await FormsApplication.MainPage.Navigation.PopPopupAsync(attribute.Animated);
            }
            return true;
        }

    }
}
