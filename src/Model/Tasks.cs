/*
 * Runs a producer as a task and hands its result to a callback, sending any exception from either
 * step to a single error handler.
 */
using System;
using System.Threading.Tasks;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class Tasks
    {
        public static Task CreateAsyncTask<T>(Func<T> produce, Action<T> then, Action<Exception> errorAction)
        {
            // The returned task is the continuation, so waiting on it covers then or errorAction.
            // A fault in the producer arrives as an AggregateException.
            return Task.Factory.StartNew(produce).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    errorAction(t.Exception);
                    return;
                }
                try
                {
                    then(t.Result);
                }
                catch (Exception e)
                {
                    errorAction(e);
                }
            });
        }
    }
}
