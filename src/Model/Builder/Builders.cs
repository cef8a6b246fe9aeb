using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model.Builder
{
    internal static class Builders
    {
        /// <summary>
        /// The skema's IndberetAction picks the conversion: C and U send the whole entry, S and D
        /// only its ids; a skema without a known action is not sent.
        /// </summary>
        internal static IEnumerable<TOut> Convert<TSkema, TOut>(IEnumerable<TSkema> skemaer, IConverts<TSkema, TOut> converter)
            where TSkema : Skema
            where TOut : class, new()
        {
            foreach (var skema in skemaer)
            {
                var action = Skemas.AsSkemaAction(skema);
                switch (action)
                {
                    case SkemaIndberetActionEnum.C:
                    case SkemaIndberetActionEnum.U:
                        yield return converter.ConvertCreateUpdate(skema, action);
                        break;
                    case SkemaIndberetActionEnum.S:
                    case SkemaIndberetActionEnum.D:
                        yield return converter.ConvertSameDelete(skema, action);
                        break;
                }
            }
        }
    }
}
