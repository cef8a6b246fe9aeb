/*
 * Decides the visibility of skemaer and felter from two predicates supplied at creation. A skema
 * is visible only when its own predicate passes and at least one of its felter passes the field
 * predicate, so a skema without any visible field is hidden.
 */
using System;
using System.Linq;
using log4net;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class VmQuery : ISkemaFeltVisibility
    {
        private readonly Func<ISkema, bool> _isSkemaVisible;
        private readonly Func<IFelt, bool> _isFeltVisible;

        private VmQuery(Func<ISkema, bool> isSkemaVisible, Func<IFelt, bool> isFeltVisible)
        {
            _isSkemaVisible = isSkemaVisible ?? throw new ArgumentNullException(nameof(isSkemaVisible));
            _isFeltVisible = isFeltVisible ?? throw new ArgumentNullException(nameof(isFeltVisible));
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the field scan runs only after the skema predicate
        /// passes, and a skema with an empty Felter is never visible.
        /// </summary>
        public bool IsSkemaVisible(ISkema skema) =>
            _isSkemaVisible(skema) && skema.Felter.Any(_isFeltVisible);

        public bool IsFeltVisible(IFelt felt) => _isFeltVisible(felt);

        private static ISkemaFeltVisibility CreateFromSkemaAndFeltVisibility(Func<ISkema, bool> isSkemaVisible,
            Func<IFelt, bool> isFeltVisible) => new VmQuery(isSkemaVisible, isFeltVisible);
    }
}
