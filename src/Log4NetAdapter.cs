/*
 * A log4net logger named after T, so each injected ILog reports its consumer's type.
 */
using log4net;
using log4net.Core;

namespace Dk.Zentevia.Tax.SAPro
{
    public sealed class Log4NetAdapter<T> : LogImpl
    {
        public Log4NetAdapter() : base(LogManager.GetLogger(typeof(T)).Logger)
        {

        }
    }
}
