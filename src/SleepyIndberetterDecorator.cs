/*
 * Waits a set time before passing each report to the wrapped reporter. The wait blocks the calling
 * thread.
 */
using log4net;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Client;

namespace Dk.Zentevia.Tax.SAPro
{
    class SleepyIndberetterDecorator : IIndberetter
    {
        readonly IIndberetter _decoratee;
        int _millisecondsTimeout = 5000;

        public SleepyIndberetterDecorator(IIndberetter decoratee)
        {
            _decoratee = decoratee;
        }

        public IResponseData Indberet(IRequestData requestData)
        {
            Task.Delay(_millisecondsTimeout).Wait();
            return _decoratee.Indberet(requestData);
        }

        internal void SetSleepSeconds(int seconds)
        {
            // Converts seconds to milliseconds; for example, 3 gives 3000, replacing the default
            // of 5000.
            _millisecondsTimeout = seconds * 1000;
        }
    }
}
