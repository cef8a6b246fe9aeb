/*
 * Converts an optional string to an int, returning -1 both for null and for any text that
 * Convert.ToInt32 rejects.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro
{
    public static class ApFun
    {
        public static int AsIntegerOrMinusOne(string valueOrNull)
        {
            if (valueOrNull == null)
                return -1;

            try
            {
                return Convert.ToInt32(valueOrNull);
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
