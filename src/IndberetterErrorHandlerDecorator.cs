/*
 * Wraps another reporter so that any exception from its Indberet call is logged and returned as a
 * response built by ResponseData.FromException, rather than thrown to the caller.
 */
using System;
using System.Reflection;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    class IndberetterErrorHandlerDecorator : Client.IIndberetter
    {
        /// <summary>
        /// Logger named after this class's type, resolved once per process.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        readonly Client.IIndberetter _decoratee;

        public IndberetterErrorHandlerDecorator(Client.IIndberetter decoratee)
        {
            _decoratee = decoratee;
        }

        public Client.IResponseData Indberet(Client.IRequestData requestData)
        {
            try
            {
                return _decoratee.Indberet(requestData);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return Client.ResponseData.FromException(e);
            }
        }
    }
}
