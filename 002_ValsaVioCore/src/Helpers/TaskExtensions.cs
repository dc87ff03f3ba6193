using System.Threading.Tasks;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class TaskExtensions
    {
        /// <summary>
        /// Fire and forget: the task runs on without being awaited, and its exception is observed
        /// here, so it never reaches the caller nor surfaces as an unobserved task exception.
        /// </summary>
        public static void DiscardTask(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
