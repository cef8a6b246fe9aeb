/*
 * Gives the overview PDF builder the visibility filter for one report section. It chooses among
 * four filters that are injected at construction, and the constructor rejects any of them that is
 * null.
 */
using System;
using Dk.Zentevia.Tax.SAPro.Presentation.Pdf;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class SkemaFeltFilterResolver : ISkemaFeltFilterResolver
    {
        private readonly IKanIkkeIndberettesSkemaFeltVisibility _kanIkkeIndberettes;
        private readonly IFeltLaastSkemaFeltVisibility _feltLaast;
        private readonly IKanIndberettesTilvalgtSkemaFeltVisibility _kanIndberettesTilvalgt;
        private readonly IKanIndberettesFravalgtSkemaFeltVisibility _kanIndberettesFravalgt;

        public SkemaFeltFilterResolver(IKanIkkeIndberettesSkemaFeltVisibility kanIkkeIndberettes,
            IFeltLaastSkemaFeltVisibility feltLaast,
            IKanIndberettesTilvalgtSkemaFeltVisibility kanIndberettesTilvalgt,
            IKanIndberettesFravalgtSkemaFeltVisibility kanIndberettesFravalgt)
        {
            _kanIkkeIndberettes = kanIkkeIndberettes ?? throw new ArgumentNullException(nameof(kanIkkeIndberettes));
            _feltLaast = feltLaast ?? throw new ArgumentNullException(nameof(feltLaast));
            _kanIndberettesTilvalgt = kanIndberettesTilvalgt ?? throw new ArgumentNullException(nameof(kanIndberettesTilvalgt));
            _kanIndberettesFravalgt = kanIndberettesFravalgt ?? throw new ArgumentNullException(nameof(kanIndberettesFravalgt));
        }

        /// <summary>
        /// Each section type maps to exactly one filter, and the same instance is returned on every
        /// call, so callers share it. RapportType.Other and any value outside the enum reach the
        /// default branch and throw ArgumentOutOfRangeException; e.g. FilterFor(RapportType.Other)
        /// never yields a filter.
        /// </summary>
        public ISkemaFeltVisibility FilterFor(RapportType rapportType)
        {
            switch (rapportType)
            {
                case RapportType.KanIkkeIndberettes:
                    return _kanIkkeIndberettes;
                case RapportType.FeltLaast:
                    return _feltLaast;
                case RapportType.KanIndberettesTilvalgt:
                    return _kanIndberettesTilvalgt;
                case RapportType.KanIndberettesFravalgt:
                    return _kanIndberettesFravalgt;
                default:
                    throw new ArgumentOutOfRangeException(nameof(rapportType), rapportType, null);
            }
        }
    }
}
