using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using MvvmCross;

namespace ValsaVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class ViewExtensions
    {
        /// <summary>
        /// Closes the soft keyboard of the window this view belongs to.
        /// </summary>
        public static void HideKeyboard(this View view)
        {
            var inputMethodManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }
}
