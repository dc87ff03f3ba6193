// Stands in for MvvmCross.Forms 8 (MvvmCross.Forms.Presenters): the presentation attributes and the
// page presenter that places each view model's page in the Forms application (main navigation page,
// flyout page with its flyout and detail) and takes it away again on close.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters.Attributes
{
    /// <summary>
    /// WrapInNavigationPage: the page is shown inside a navigation page (and pushed onto the one
    /// already there). NoHistory: the page starts a new stack instead of being pushed, so the pages
    /// before it leave the history, and it leaves it in turn when the next such page comes.
    /// </summary>
    public class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public virtual bool WrapInNavigationPage { get; set; }

        public bool NoHistory { get; set; }

        public bool Animated { get; set; } = true;
    }

    /// <summary>A content page of the application's main navigation page.</summary>
    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public enum MasterDetailPosition
    {
        /// <summary>The flyout page itself, which becomes the application's main page.</summary>
        Root,
        /// <summary>The flyout (menu) of the shown flyout page.</summary>
        Master,
        /// <summary>The detail of the shown flyout page.</summary>
        Detail,
    }

    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MasterDetailPosition Position { get; set; }

        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }
    }
}

namespace MvvmCross.Forms.Presenters
{
    /// <summary>The platform's view presenter of a Forms app: it owns the Forms application and hands requests to the page presenter.</summary>
    public interface IMvxFormsViewPresenter : IMvxViewPresenter
    {
        Application FormsApplication { get; set; }

        IMvxFormsPagePresenter FormsPagePresenter { get; set; }
    }

    public interface IMvxFormsPagePresenter : IMvxViewPresenter
    {
        IMvxFormsViewPresenter PlatformPresenter { get; }

        Application FormsApplication { get; set; }
    }

    /// <summary>
    /// Places pages by their presentation attribute. A page without one is a content page wrapped
    /// in a navigation page. The view model → page map comes from IMvxViewsContainer.
    /// Pages that leave (popped, replaced, cleared from history) get ViewDestroy on their view model.
    /// Appearing/Disappearing are sent by the platform when a page becomes visible, not here.
    /// </summary>
    public class MvxFormsPagePresenter : MvxAttributeViewPresenter, IMvxFormsPagePresenter
    {
        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
        {
            PlatformPresenter = platformPresenter;
        }

        public IMvxFormsViewPresenter PlatformPresenter { get; }

        public Application FormsApplication
        {
            get => PlatformPresenter.FormsApplication;
            set => PlatformPresenter.FormsApplication = value;
        }

        public override void RegisterAttributeTypes()
        {
            AttributeTypesToActionsDictionary.Add(typeof(MvxContentPagePresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowContentPage(view, (MvxContentPagePresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePage(viewModel, (MvxPagePresentationAttribute)attribute),
            });
            AttributeTypesToActionsDictionary.Add(typeof(MvxMasterDetailPagePresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowMasterDetailPage(view, (MvxMasterDetailPagePresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePage(viewModel, (MvxPagePresentationAttribute)attribute),
            });
        }

        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            return new MvxContentPagePresentationAttribute
            {
                ViewType = viewType,
                ViewModelType = viewModelType,
                WrapInNavigationPage = true,
            };
        }

        /// <summary>
        /// Closes the modal pages first when closeModals is set, then creates the page for the
        /// request. The Forms activity is the app's only platform view, so closePlatformViews and
        /// showPlatformViews find nothing else to close or show.
        /// </summary>
        public virtual async Task<Page> CloseAndCreatePage(Type view, MvxViewModelRequest request, MvxPagePresentationAttribute attribute,
            bool closeModals = true, bool closePlatformViews = true, bool showPlatformViews = true)
        {
            var navigation = FormsApplication.MainPage?.Navigation;
            while (closeModals && navigation != null && navigation.ModalStack.Count > 0)
            {
                DestroyPage(await navigation.PopModalAsync(attribute.Animated));
            }
            return CreatePage(view, request, attribute);
        }

        /// <summary>Creates the page and binds it to the request's view model (loaded now if the request carries none).</summary>
        protected virtual Page CreatePage(Type view, MvxViewModelRequest request, MvxBasePresentationAttribute attribute)
        {
            var page = (Page)Activator.CreateInstance(view);
            if (page is IMvxPage mvxPage)
            {
                var viewModel = request.ViewModelInstance ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
                mvxPage.ViewModel = viewModel;
                viewModel.ViewCreated();
            }
            return page;
        }

        /// <summary>
        /// Wrapped: pushed onto the current navigation page (the main page, or the flyout's detail),
        /// or, with NoHistory or no navigation page yet, the main page becomes a new navigation page
        /// holding it. Not wrapped: the page becomes the main page.
        /// </summary>
        protected virtual async Task<bool> ShowContentPage(Type view, MvxContentPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            var navigationPage = FormsApplication.MainPage as NavigationPage ?? (FormsApplication.MainPage as FlyoutPage)?.Detail as NavigationPage;
            if (attribute.WrapInNavigationPage && !attribute.NoHistory && navigationPage != null)
            {
                await navigationPage.PushAsync(page, attribute.Animated);
            }
            else
            {
                SetMainPage(attribute.WrapInNavigationPage ? CreateNavigationPage(page) : page);
            }
            return true;
        }

        /// <summary>
        /// Root: the flyout page becomes the main page. Master: sets the flyout of the shown flyout
        /// page. Detail: pushed onto the detail's navigation page, or (NoHistory, not wrapped, or no
        /// navigation page yet) it becomes the detail, wrapped in a new navigation page if asked.
        /// </summary>
        protected virtual async Task<bool> ShowMasterDetailPage(Type view, MvxMasterDetailPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);
            if (attribute.Position == MasterDetailPosition.Root)
            {
                var rootPage = (FlyoutPage)page;
                // A flyout page needs both parts before it joins the application; these hold their
                // places until the Master and Detail view models are shown.
                rootPage.Flyout ??= new ContentPage { Title = rootPage.Title ?? " " };
                rootPage.Detail ??= new ContentPage();
                SetMainPage(rootPage);
                return true;
            }

            var flyoutPage = FormsApplication.MainPage as FlyoutPage
                ?? throw new InvalidOperationException($"{view.Name} needs a flyout page as the main page, found {FormsApplication.MainPage?.GetType().Name ?? "none"}");
            if (attribute.Position == MasterDetailPosition.Master)
            {
                var oldFlyout = flyoutPage.Flyout;
                flyoutPage.Flyout = attribute.WrapInNavigationPage
                    ? CreateNavigationPage(page, page.Title, page.IconImageSource)
                    : page;
                DestroyPage(oldFlyout);
            }
            else if (attribute.WrapInNavigationPage && !attribute.NoHistory && flyoutPage.Detail is NavigationPage detailNavigationPage)
            {
                await detailNavigationPage.PushAsync(page, attribute.Animated);
            }
            else
            {
                var oldDetail = flyoutPage.Detail;
                flyoutPage.Detail = attribute.WrapInNavigationPage ? CreateNavigationPage(page) : page;
                DestroyPage(oldDetail);
            }
            return true;
        }

        /// <summary>
        /// Pops the view model's page from the navigation page holding it (removes it when it is not
        /// on top). False when no stack holds it or it is the only page of its stack.
        /// </summary>
        protected virtual async Task<bool> ClosePage(IMvxViewModel viewModel, MvxPagePresentationAttribute attribute)
        {
            var mainPage = FormsApplication.MainPage;
            var navigationPages = new[]
            {
                mainPage?.Navigation.ModalStack.LastOrDefault() as NavigationPage,
                (mainPage as FlyoutPage)?.Detail as NavigationPage,
                (mainPage as FlyoutPage)?.Flyout as NavigationPage,
                mainPage as NavigationPage,
            };
            foreach (var navigationPage in navigationPages.Where(n => n != null))
            {
                var stack = navigationPage.Navigation.NavigationStack;
                var page = stack.LastOrDefault(p => (p as IMvxPage)?.ViewModel == viewModel);
                if (page == null)
                {
                    continue;
                }
                if (stack.Count < 2)
                {
                    return false;
                }
                if (page == navigationPage.CurrentPage)
                {
                    await navigationPage.PopAsync(attribute.Animated);
                }
                else
                {
                    navigationPage.Navigation.RemovePage(page);
                    DestroyPage(page);
                }
                return true;
            }
            return false;
        }

        /// <summary>A navigation page whose popped pages (by Close or the back button) get ViewDestroy.</summary>
        protected virtual NavigationPage CreateNavigationPage(Page root, string title = null, ImageSource icon = null)
        {
            var navigationPage = new NavigationPage(root) { Title = title, IconImageSource = icon };
            navigationPage.Popped += (sender, args) => DestroyPage(args.Page);
            return navigationPage;
        }

        protected virtual void SetMainPage(Page page)
        {
            var oldPage = FormsApplication.MainPage;
            FormsApplication.MainPage = page;
            DestroyPage(oldPage);
        }

        /// <summary>Tells the view models of a page that has gone (and of the pages it holds) that their view is finished.</summary>
        protected virtual void DestroyPage(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (var child in navigationPage.Navigation.NavigationStack)
                    {
                        DestroyPage(child);
                    }
                    break;
                case FlyoutPage flyoutPage:
                    DestroyPage(flyoutPage.Flyout);
                    DestroyPage(flyoutPage.Detail);
                    break;
            }
            (page as IMvxPage)?.ViewModel?.ViewDestroy(true);
        }
    }
}
