/*
 * Print takes header text lines, skemaer and felter together in one call, each as a sequence.
 */
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IFeltPrinter
    {
        void Print(IEnumerable<string> headerInfo, IEnumerable<ISkema> skemas, IEnumerable<IFelt> felts);
    }
}
