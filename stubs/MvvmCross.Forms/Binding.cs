// Stands in for MvvmCross 8 binding (MvvmCross.Binding.BindingContext): the fluent binding set a
// popup page creates for itself.
namespace MvvmCross.Binding.BindingContext
{
    /// <summary>A set of bindings from a source view model of type TSource onto a target that owns a binding context.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class, IMvxBindingContextOwner
        where TSource : class
    {
        public TOwningTarget Target { get; }

        public MvxFluentBindingDescriptionSet(TOwningTarget target)
        {
            Target = target;
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
            where TSource : class
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
        }
    }
}
