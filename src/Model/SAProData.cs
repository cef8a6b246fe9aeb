/*
 * Holds the layout template, the tax data, the model builder and the app. It builds the tax-payer
 * model lazily, on the first read of SkatteyderData, and caches it in a SingleObject. Until then
 * the cache holds a NullSkatteyderData placeholder. Progress is recorded as bits in a flags State.
 * TransientData reads the model through ISaProData and yields the fields of every Skema outside
 * the Selvangivelse, paired with each field's ParentId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class SaProData : ISaProData
    {
        private readonly IDomainModelBuilder _domainModelBuilder;
        private readonly ISaProApp _saProApp;
        private readonly INovaXml _novaXml;
        private readonly SingleObject<ISkatteyderData> _singleSkatteyderData;
        private readonly ITemplateData _templateData;
        /// <summary>
        /// Set only after a build and merge complete, so it tells the real model apart from the
        /// placeholder.
        /// </summary>
        private bool _hasTaxPayerData;
        /// <summary>
        /// Starts at 0, and bits are ORed in as each step succeeds.
        /// </summary>
        private State _state;

        public SaProData(ITemplateData templateData, INovaXml novaXml, IDomainModelBuilder domainModelBuilder, ISaProApp saProApp)
        {
            _templateData = templateData ?? throw new ArgumentNullException("templateData");
            
            // A missing template ends construction, so the template step counts as resolved only
            // once a template is present.
            if (_templateData.Template == null)
                throw new InvalidOperationException("Not found: Saprolayout.xml");
            _state |= State.TemplateLayoutResolved;

            _novaXml = novaXml ?? throw new ArgumentNullException("novaXml");
            _state |= State.XmlDataFromTaxResolved;

            _domainModelBuilder = domainModelBuilder ?? throw new ArgumentNullException("domainModelBuilder");
            _saProApp = saProApp ?? throw new ArgumentNullException("saProApp");

            _singleSkatteyderData = new SingleObject<ISkatteyderData>();
            // Gives readers a non-null object before the first build.
            _singleSkatteyderData.SetInstance(new NullSkatteyderData());
            _state |= State.Created;
        }

        internal State CurrentState => _state;

        internal bool HasTaxPayerData => _hasTaxPayerData;

        /// <summary>
        /// The Tax model, built once from the external data source and then cached
        /// </summary>
        public ISkatteyderData SkatteyderData
        {
            get
            {
                // IsSet alone is not enough, because the placeholder is already set in the
                // constructor. Without _hasTaxPayerData the placeholder would be returned and no
                // build would ever happen.
                if (_hasTaxPayerData && _singleSkatteyderData.IsSet)
                {
                    return _singleSkatteyderData.Instance;
                }
                // If building or merging throws, _hasTaxPayerData stays false, so the next read
                // tries the build again.
                var skatteyderData = _domainModelBuilder.BuildDomainModel(_templateData.Template, _novaXml);
                var merger = _saProApp.GetInstance<ICommentMerger>();
                // Comments are merged into the new model before it is cached, so cached readers
                // always see the merged model.
                merger.Merge(skatteyderData);
                _singleSkatteyderData.Clear();
                _singleSkatteyderData.SetInstance(skatteyderData);
                _state |= State.SkatteyderDataFromXmlResolved;
                
                _hasTaxPayerData = true;
                return _singleSkatteyderData.Instance;
            }
        }

        internal class TransientData : ITransientData
        {
            private readonly ISaProData _saProData;

            public TransientData(ISaProData saProData)
            {
                _saProData = saProData ?? throw new ArgumentNullException("saProData");
            }

            /// <summary>
            /// Recomputed on every access. Each access reads SkatteyderData, which triggers the
            /// build on first use.
            /// </summary>
            public IEnumerable<KeyValuePair<string,IFeltWithXElement>> FelterWithXElementsAndParentGuid => ResolveAllFelterWithXElements();

            private IEnumerable<KeyValuePair<string,IFeltWithXElement>> ResolveAllFelterWithXElements()
            {
                var data = _saProData.SkatteyderData;
                // Except compares Skemas with default equality and returns distinct items, so a
                // Skema listed twice in AllSkemaer contributes its fields only once.
                return data.AllSkemaer.Except(data.Selvangivelse.Skemas)
                    .SelectMany(x => x.Felter)
                    .Select(x => new KeyValuePair<string, IFeltWithXElement>(x.ParentId, x));
            }
        }

        /// <summary>
        /// Values are powers of two so they combine. After construction the state is 7 (1|2|4), and
        /// after the first build it is 15.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        [Flags]
        public enum State
        {
            Created =  1,
            TemplateLayoutResolved = 2,
            XmlDataFromTaxResolved = 4,
            
            SkatteyderDataFromXmlResolved = 8,
            Error = 16
            
        }
    }
}
