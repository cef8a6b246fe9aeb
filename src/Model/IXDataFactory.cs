/*
 * Declares creating an IXData from an XML string.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IXDataFactory
    {
        IXData CreateXData(String xml);
    }
}
