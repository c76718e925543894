/*
 * Blocks until a task ends; a failure whose inner exception is a cancellation is swallowed, while
 * other failures still propagate.
 */
using System;
using System.Threading.Tasks;

namespace Brimerel.MIP.Platform.Common
{
    public static class TaskHelper
    {
        public static void SafeWaitCancelableTask(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException e) when (e.InnerException is OperationCanceledException)
            {
            }
        }
    }
}
