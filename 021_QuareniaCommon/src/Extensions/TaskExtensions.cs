/*
 * Wraps a task as an enumerator that yields null on each step until the task finishes, so code
 * that steps through enumerators can wait on it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quarenia.Common.Extensions
{
    public static class TaskExtensions
    {
        public static IEnumerator<object> YieldUntilCanceledOrCompleted<T>(this Task<T> task)
        {
            // IsCompleted is also true for faulted and canceled tasks, so any final state ends the
            // loop.
            while (!task.IsCanceled && !task.IsCompleted)
            {
                yield return null;
            }
        }

        public static IEnumerator<object> YieldUntilCanceledOrCompleted(this Task task)
        {
            while (!task.IsCanceled && !task.IsCompleted)
            {
                yield return null;
            }
        }
    }
}
