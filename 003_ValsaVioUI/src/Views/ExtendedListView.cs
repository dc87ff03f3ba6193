/*
 * Adds to ListView a bindable YOffset, a double that defaults to 0 and binds two-way. Nothing in
 * this class changes YOffset itself.
 */
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty YOffsetProperty = BindableProperty.Create(
            propertyName: "YOffset",
            returnType: typeof(double),
            declaringType: typeof(ExtendedListView),
            defaultValue: default(double),
            defaultBindingMode: BindingMode.TwoWay);
        
        /// <summary>
        /// The caching strategy can only be chosen through the constructor, so it is forwarded to
        /// ListView here.
        /// </summary>
        public ExtendedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }

        public double YOffset
        {
            get => (double)GetValue(YOffsetProperty);
            set => SetValue(YOffsetProperty, value);
        }
    }
}
