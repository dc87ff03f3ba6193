/*
 * Adds an IsVisible property to ToolbarItem. Changing it adds the item to, or removes it from, the
 * ToolbarItems of its parent ContentPage. A change has effect only while Parent is a ContentPage,
 * and the list edit is posted to the main thread.
 */
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ExtendedToolbarItem), true,
                BindingMode.TwoWay,
                propertyChanged: OnIsVisibleChanged);

        public bool IsVisible
        {
            get => (bool) GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Null when the item has no parent or its parent is not a ContentPage.
        /// </summary>
        public ContentPage ParentPage => Parent as ContentPage;

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var toolbarItem = bindable as ExtendedToolbarItem;
            var newVisible = (bool) newvalue;
            // Without a page there is no list to edit, so the value is stored but not applied.
            // Nothing here applies it again when the item is attached later.
            if (toolbarItem.ParentPage == null)
            {
                return;
            }
            var items = toolbarItem.ParentPage.ToolbarItems;
            // The Contains checks run inside the posted action, so they see the list as it is
            // then, and repeated changes neither add the item twice nor remove it twice.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (newVisible && !items.Contains(toolbarItem))
                {
                    items.Add(toolbarItem);
                }
                else if (!newVisible && items.Contains(toolbarItem))
                {
                    items.Remove(toolbarItem);
                }
            });
        }
    }
}
