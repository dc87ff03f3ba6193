/*
 * Wraps an async delegate in a plain MvxCommand that can always execute. The returned task goes to
 * DiscardTask and is not awaited, so the command does not track whether the work is still running
 * and can start it again.
 */
using System;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.Commands;

using ValsaVio.Core.Helpers;

namespace ValsaVio.Core
{
    
    [Preserve(AllMembers = true)]
    public class ExtendedMvxAsyncCommand : MvxCommand
    {
        /// <summary>
        /// A single static always-true predicate is shared by every instance.
        /// </summary>
        private static readonly Func<bool> s_canExecute = () => true;

        public ExtendedMvxAsyncCommand(Func<Task> execute) : base(() => execute().DiscardTask(), s_canExecute)
        {
        }
    }

    [Preserve(AllMembers = true)]
    public class ExtendedMvxAsyncCommand<T> : MvxCommand<T>
    {
        private static readonly Func<T, bool> s_canExecute = _ => true;

        public ExtendedMvxAsyncCommand(Func<T, Task> execute) : base(arg => execute(arg).DiscardTask(), s_canExecute)
        {
        }
    }
}
