/*
 * Chains a result-producing continuation onto a task and reports the outcome through a
 * TaskCompletionSource. A fault or cancellation of the source task, or an exception thrown by the
 * continuation, therefore surfaces on the returned task. Each overload attaches several separate
 * continuations filtered by TaskContinuationOptions, and the one matching the source outcome
 * completes the shared completion source. An optional handler lets callers deal with a fault
 * before the default propagation.
 */
using System;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Sdk.Common
{
    public static class TaskExtensions
    {
        // propagates Continuation function result of task to TaskCompletionSource
        // handles Canceled and Faulted types of events by propagating them to TaskCompletionSource
        public static Task<T> ContinueAndPropagateExceptions<T>(
            this Task task,
            Func<T> continuationFunc)
        {
            return task.ContinueAndPropagateExceptions(continuationFunc, null);
        }

        /// <summary>
        /// The handler, when given, receives the faulted task and the completion source, and must
        /// complete that source itself; if it returns without doing so, the returned task never
        /// finishes.
        /// </summary>
        public static Task<T> ContinueAndPropagateExceptions<T>(
            this Task task,
            Func<T> continuationFunc,
            Action<Task, TaskCompletionSource<T>> handleExceptionTask)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (continuationFunc == null)
            {
                throw new ArgumentNullException(nameof(continuationFunc));
            }

            // Shared by every continuation below, this is the caller's only view of the outcome;
            // Try methods keep a late continuation from throwing on an already completed source.
            var tcs = new TaskCompletionSource<T>();

            // handle both cases where caller provides handler for task and where they do not
            if (handleExceptionTask != null)
            {
                // If the handler throws, the chained OnlyOnFaulted continuation moves that
                // exception onto tcs, so a failing handler still ends the returned task.
                task.ContinueWith(
                    t => handleExceptionTask(t, tcs),
                    TaskContinuationOptions.OnlyOnFaulted)
                    .ContinueWith(
                    t => t.Exception.Handle(tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // Exception.Handle passes each inner exception to TrySetException, and only the
                // first one succeeds; later ones are rethrown inside this continuation and never
                // reach the caller.
                task.ContinueWith(
                    t => t.Exception.Handle(tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted);
            }

            // Cancellation of the source maps to a canceled result instead of a fault.
            task.ContinueWith(
                t => tcs.TrySetCanceled(),
                TaskContinuationOptions.OnlyOnCanceled);

            // SetResult runs only after success; if continuationFunc throws, this continuation
            // faults, and the chained OnlyOnFaulted step forwards that exception to tcs.
            task.ContinueWith(
                t => tcs.SetResult(continuationFunc()),
                TaskContinuationOptions.OnlyOnRanToCompletion)
                .ContinueWith (
                    t => t.Exception.Handle (tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted
                );

            // This returns at once, before any continuation runs, and completes when one of the
            // branches above sets tcs.
            return tcs.Task;
        }

        // propagates Continuation function result of task to TaskCompletionSource
        // handles Canceled and Faulted types of events by propagating them to TaskCompletionSource
        public static Task<T2> ContinueAndPropagateExceptions<T1, T2>(
            this Task<T1> task,
            Func<T1, T2> continuationFunc)
        {
            return task.ContinueAndPropagateExceptions(continuationFunc, null);
        }

        /// <summary>
        /// Same scheme as the non-generic overload, except that the continuation receives the
        /// source task's result.
        /// </summary>
        public static Task<T2> ContinueAndPropagateExceptions<T1, T2>(
            this Task<T1> task,
            Func<T1, T2> continuationFunc,
            Action<Task<T1>, TaskCompletionSource<T2>> handleExceptionTask)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (continuationFunc == null)
            {
                throw new ArgumentNullException(nameof(continuationFunc));
            }

            var tcs = new TaskCompletionSource<T2>();

            // handle both cases where caller provides handler for task and where they do not
            if (handleExceptionTask != null)
            {
                task.ContinueWith(t => handleExceptionTask(t, tcs),
                TaskContinuationOptions.OnlyOnFaulted).ContinueWith(
                    t => t.Exception.Handle(tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                task.ContinueWith(
                    t => t.Exception.Handle(tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted);
            }

            task.ContinueWith(
                t => tcs.TrySetCanceled(),
                TaskContinuationOptions.OnlyOnCanceled);

            // Reading t.Result cannot block or throw here, because OnlyOnRanToCompletion
            // guarantees the source finished successfully; for example, a result of 5 with x => x
            // * 2 completes tcs with 10.
            task.ContinueWith(
                t => tcs.SetResult(continuationFunc(t.Result)),
                TaskContinuationOptions.OnlyOnRanToCompletion)
                .ContinueWith (
                    t => t.Exception.Handle (tcs.TrySetException),
                    TaskContinuationOptions.OnlyOnFaulted);

            return tcs.Task;
        }
    }
}
