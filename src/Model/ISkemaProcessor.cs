/*
 * Declares work on template layouts. One method removes empty skema groups. The other processes a
 * skema from tax elements through a caller-supplied skemaBuilder delegate and returns an Int32.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISkemaProcessor
    {
        void RemoveEmptySkemaGrupper(XDocument templateLayout);

        Int32 ProcessSkema(XElement templateSkema, IEnumerable<XElement> taxElements, Func<XElement, XElement, Int32, XElement> skemaBuilder);
    }
}
