/*
 * Plain MvxCommand wrappers whose CanExecute always returns true, using one static predicate per
 * class, so callers only supply the action.
 */
using System;

using MvvmCross;
using MvvmCross.Commands;

namespace ValsaVio.Core
{
    
    [Preserve(AllMembers = true)]
    public class ExtendedMvxCommand : MvxCommand
    {
        /// <summary>
        /// Shared by all instances; it never changes, so CanExecute never changes either.
        /// </summary>
        private static readonly Func<bool> s_canExecute = () => true;

        public ExtendedMvxCommand(Action execute) : base(execute, s_canExecute)
        {
        }
    }

    [Preserve(AllMembers = true)]
    public class ExtendedMvxCommand<T> : MvxCommand<T>
    {
        private static readonly Func<T, bool> s_canExecute = _ => true;

        public ExtendedMvxCommand(Action<T> execute) : base(execute, s_canExecute)
        {
        }
    }
}
