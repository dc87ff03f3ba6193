/*
 * Presentation attribute for popup pages, which are never wrapped in a navigation page:
 * WrapInNavigationPage always reads false, assigning false is ignored and assigning true throws.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross;

namespace ValsaVio.UI
{
    [Preserve(AllMembers = true)]
    public class MvxPopupPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public override bool WrapInNavigationPage
        {
            get => false;
            set
            {
                if (value)
                {
                    throw new InvalidOperationException("MvxPopupPagePresentationAttribute can have WrapInNavigationPage set to true!");
                }
            }
        }
    }
}
