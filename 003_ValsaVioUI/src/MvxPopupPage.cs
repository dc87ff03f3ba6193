/*
 * Makes a popup page an MvvmCross view. It keeps an MvvmCross binding context next to the Forms
 * one and exposes the view model through it. It forwards appearing, disappearing and removal from
 * the popup stack to the view model's lifecycle calls.
 */
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;

namespace ValsaVio.UI
{

    [Preserve(AllMembers = true)]
    public class MvxPopupPage : MvxEventSourcePopupPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public MvxPopupPage()
        {
            this.AdaptForBinding();
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                // Both contexts get the value, so Forms bindings and MvvmCross bindings see the
                // same view model.
                base.BindingContext = value;
                BindingContext.DataContext = value;
            }
        }

        public new IMvxBindingContext BindingContext
        {
            // Created on first read from whatever the Forms BindingContext holds at that moment;
            // an assigned context replaces it.
            get => _bindingContext
                ??= new MvxBindingContext(base.BindingContext);
            set => _bindingContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            // OnViewModelSet runs after the data context is set, so overrides can already read
            // ViewModel.
            set { DataContext = value; OnViewModelSet(); }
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

        /// <summary>
        /// A popup taken off the popup stack (closed or backed out of) is finished, so a waiting
        /// result navigation ends.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The check follows base.OnParentSet, so ParentSetCalled handlers have already run.
            if (Parent == null)
            {
                ViewModel?.ViewDestroy(true);
            }
        }
    }
}
