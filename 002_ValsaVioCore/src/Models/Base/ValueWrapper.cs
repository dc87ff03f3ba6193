/*
 * Mutable box around a struct value, so the value can be shared and changed by reference.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.Base
{
    [Preserve(AllMembers = true)]
    public sealed class ValueWrapper<T> where T : struct
    {
        public T Value { get; set; }

        public ValueWrapper(T value)
        {
            Value = value;
        }

        /// <summary>
        /// A null wrapper converts to default(T), e.g. 0 for int, instead of throwing.
        /// </summary>
        public static implicit operator T(ValueWrapper<T> wrapper)
        {
            if (wrapper == null)
            {
                return default(T);
            }
            return wrapper.Value;
        }
    }
}
