// Stand-in for MvvmCross 8 (core): the static IoC entry point and the linker's Preserve attribute.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        private static IMvxIoCProvider s_ioCProvider;

        /// <summary>The process-wide container; created on first use, replaced by MvxIoCProvider.Initialize().</summary>
        public static IMvxIoCProvider IoCProvider
        {
            get => s_ioCProvider ?? MvxIoCProvider.Initialize();
            internal set => s_ioCProvider = value;
        }
    }

    /// <summary>Tells the linker to keep a type; it has no effect at run time.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
