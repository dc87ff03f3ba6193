// Stands in for MvvmCross.Forms 8 (MvvmCross.Forms.Views): the page bases that bind a Forms page to
// an MvvmCross view model and forward the page's lifecycle to it.
using System;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views.Base
{
    /// <summary>A page that re-raises its lifecycle callbacks as events.</summary>
    public interface IMvxEventSourcePage
    {
        event EventHandler AppearingCalled;
        event EventHandler DisappearingCalled;
        event EventHandler BindingContextChangedCalled;
        event EventHandler ParentSetCalled;
    }
}

namespace MvvmCross.Forms.Views
{
    /// <summary>A Forms element bound to a view model; DataContext is the Forms binding context.</summary>
    public interface IMvxElement : IMvxBindingContextOwner
    {
        object DataContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxElement<TViewModel> : IMvxElement where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    /// <summary>A page the presenter creates for a view model and hands it through ViewModel.</summary>
    public interface IMvxPage : IMvxElement
    {
    }

    public interface IMvxPage<TViewModel> : IMvxPage, IMvxElement<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }

    public static class MvxElementExtensions
    {
        /// <summary>
        /// Keeps the element's MvvmCross binding context on the same data as its Forms binding
        /// context: each Forms change is copied over.
        /// </summary>
        public static void AdaptForBinding(this IMvxElement element)
        {
            var bindable = (BindableObject)element;
            bindable.BindingContextChanged += (sender, args) => element.BindingContext.DataContext = bindable.BindingContext;
        }
    }

    /// <summary>
    /// Content page bound to a view model: the view model is the Forms BindingContext, and the
    /// page's Appearing/Disappearing reach the view model as ViewAppearing+ViewAppeared and
    /// ViewDisappearing+ViewDisappeared (Forms gives no separate "appeared" callback).
    /// </summary>
    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public MvxContentPage()
        {
            this.AdaptForBinding();
        }

        public object DataContext
        {
            get => BindingContext;
            set => BindingContext = value;
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => _bindingContext ??= new MvxBindingContext(BindingContext);
            set => _bindingContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set
            {
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>
    /// Flyout (master/detail) page bound to a view model, with the same binding and lifecycle
    /// forwarding as MvxContentPage. The presenter fills its Flyout and Detail.
    /// </summary>
    public class MvxFlyoutPage : FlyoutPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public MvxFlyoutPage()
        {
            this.AdaptForBinding();
        }

        public object DataContext
        {
            get => BindingContext;
            set => BindingContext = value;
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => _bindingContext ??= new MvxBindingContext(BindingContext);
            set => _bindingContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set
            {
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxFlyoutPage<TViewModel> : MvxFlyoutPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}
