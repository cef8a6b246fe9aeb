/*
 * Holds a skema name, an OnlyPdfData flag and a Guid, all read-only and set through the public
 * constructor.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    public class SkemaNavn
    {
        public string Name { get; }
        public bool OnlyPdfData { get; }
        public Guid Guid { get; }

        /// <summary>
        /// Leaves all three properties at their defaults: null, false and Guid.Empty.
        /// </summary>
        protected SkemaNavn()
        {

        }

        public SkemaNavn(string navn, bool onlyPdf, Guid guid)
        {
            Name = navn;
            OnlyPdfData = onlyPdf;
            Guid = guid;
        }
        
    }
}
