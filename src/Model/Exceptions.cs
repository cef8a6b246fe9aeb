/*
 * Creates exceptions from a message: AsExceptionNotThrown returns one for the caller to throw,
 * while NotImplementedException throws its exception itself and never returns.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Exceptions
    {
        internal static Exception AsExceptionNotThrown(string message)
        {
            return new Exception(message);
        }

        public static NotImplementedException NotImplementedException(string message)
        {
            throw new NotImplementedException(message);
        }
    }
}
