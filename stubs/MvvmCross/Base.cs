// Stand-in for MvvmCross 8 (core): MvvmCross.Base helpers and the binding-context types the Forms pages hold.
using System;

namespace MvvmCross.Base
{
    public static class MvxDelegateExtensions
    {
        public static void Raise(this EventHandler eventHandler, object sender)
        {
            eventHandler?.Invoke(sender, EventArgs.Empty);
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        /// <summary>
        /// Setting DataContext here only stores the value, while the MvvmCross class also raises
        /// DataContextChanged.
        /// </summary>
        public object DataContext { get; set; }

        public MvxBindingContext(object dataContext = null)
        {
            DataContext = dataContext;
        }
    }
}
