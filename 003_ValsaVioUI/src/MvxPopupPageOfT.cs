/*
 * Typed form of MvxPopupPage: ViewModel casts the untyped view model to TViewModel, throwing when
 * it holds another view model type, and CreateBindingSet builds bindings against TViewModel.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;

namespace ValsaVio.UI
{
    public class MvxPopupPage<TViewModel> : MvxPopupPage, IMvxPage<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public MvxFluentBindingDescriptionSet<IMvxElement<TViewModel>, TViewModel> CreateBindingSet()
        {
            return this.CreateBindingSet<IMvxElement<TViewModel>, TViewModel>();
        }
    }
}
