/*
 * Holds a produce step, a result handler and an error handler so they can be started later as one
 * task through Tasks.CreateAsyncTask, the same helper FetchAndMergeR75DataTask calls directly.
 */
using System;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.Common
{
    public interface ISimpleTask<T>
    {
        Task Run();
    }

    /// <summary>
    /// Runs produce as a task, then hands the result to then, or any exception to errorAction.
    /// </summary>
    public class SimpleTask<T> : ISimpleTask<T>
    {
        private readonly Func<T> _produce;
        private readonly Action<T> _then;
        private readonly Action<Exception> _errorAction;

        /// <summary>
        /// All three delegates are checked here, so Run never passes a null one on.
        /// </summary>
        public SimpleTask(Func<T> produce, Action<T> then, Action<Exception> errorAction)
        {
            _produce = produce ?? throw new ArgumentNullException(nameof(produce));
            _then = then ?? throw new ArgumentNullException(nameof(then));
            _errorAction = errorAction ?? throw new ArgumentNullException(nameof(errorAction));
        }

        public Task Run()
        {
            // Each call hands the same three delegates to Tasks.CreateAsyncTask again.
            return Tasks.CreateAsyncTask(_produce, _then, _errorAction);
        }
    }
}
