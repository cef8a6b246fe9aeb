/*
 * Decorates an R75 client by waiting a fixed time before each HentR75 and then delegating to the
 * wrapped client. The delay is 5000 milliseconds until SetSleepSeconds changes it.
 */
using System;
using System.Threading.Tasks;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SleepyR75Client : IR75Client
    {
        private readonly IR75Client _decoratee;
        private int _millisecondsTimeout = 5000;

        public SleepyR75Client(IR75Client decoratee)
        {
            this._decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
        }

        /// <summary>
        /// Converts to milliseconds, for example 3 seconds gives 3000.
        /// </summary>
        internal void SetSleepSeconds(int seconds)
        {
            this._millisecondsTimeout = seconds * 1000;
        }

        public IR75ResponseData HentR75(string cvrSe)
        {
            // Wait blocks the calling thread for the whole delay.
            Task.Delay(this._millisecondsTimeout).Wait();
            return this._decoratee.HentR75(cvrSe);
        }
    }
}
