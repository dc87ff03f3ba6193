/*
 * Gives a popup page the appearing, disappearing, binding-context-changed and parent-set events of
 * IMvxEventSourcePage, each raised after the matching base override has run, so MvvmCross view
 * code can follow the page's lifecycle.
 */
using System;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Forms.Views.Base;
using Rg.Plugins.Popup.Pages;

namespace ValsaVio.UI
{
    [Preserve(AllMembers = true)]
    public class MvxEventSourcePopupPage : PopupPage, IMvxEventSourcePage
    {
        public event EventHandler AppearingCalled;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppearingCalled.Raise(this);
        }

        public event EventHandler DisappearingCalled;

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DisappearingCalled.Raise(this);
        }

        public event EventHandler BindingContextChangedCalled;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContextChangedCalled.Raise(this);
        }

        public event EventHandler ParentSetCalled;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            ParentSetCalled.Raise(this);
        }
    }
}
