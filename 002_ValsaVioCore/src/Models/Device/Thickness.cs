/*
 * A mutable struct of four per-edge values: left, top, right and bottom.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public struct Thickness<T>
    {
        public T Left;
        public T Top;
        public T Right;
        public T Bottom;
    }
}
