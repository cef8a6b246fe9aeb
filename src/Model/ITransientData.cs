/*
 * Exposes IFeltWithXElement entries paired with string keys. The property is an enumerable rather
 * than a dictionary, so keys may repeat.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ITransientData
    {
        IEnumerable<KeyValuePair<String, IFeltWithXElement>> FelterWithXElementsAndParentGuid { get; }
    }
}
