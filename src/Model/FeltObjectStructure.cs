/*
 * Links compound felt infos to the property wrappers of a type tree.
 * MatchFelterWithObjectStructure must run before Find: it assigns each property to the first felt
 * whose OioNavn fits, sending "...Specified" properties to SetSpecified. It then refills the list
 * of properties no felt took. Find only considers felts that received an ObjectInfo, so before
 * matching it yields nothing. The felt objects themselves carry the match state, so repeated
 * matching acts on the same instances.
 */
using log4net;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.Common.Enumerable;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Class that matches IFelt with ObjectInfo.
    /// </summary>
    internal interface IFeltObjectStructure
    {
        /// <summary>
        /// Match an IFelt with his matching objectinfo.
        /// </summary>
        /// <param name="root">The TreeStructure in question.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
            Justification = "Public API.")]
        void MatchFelterWithObjectStructure(ITypeTree root);
        /// <summary>
        /// Find 0-N ObjectInfos matching an IFelt.
        /// </summary>
        /// <param name="properties">A list of ObjectInfos</param>
        /// <returns>0-N ObjectInfos matching an IFelt.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
            Justification = "Public API.")]
        IEnumerable<ICompoundFeltInfo> Find(List<IObjectInfo> properties);
        /// <summary>
        /// Find 0-N ObjectInfos matching an IFelt.
        /// </summary>
        /// <param name="info">An objectinfo</param>
        /// <returns>0-N ObjectInfos matching an IFelt.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
            Justification = "Public API.")]
        IEnumerable<ICompoundFeltInfo> Find(IObjectInfo info);
    }

    internal class FeltObjectStructure : IFeltObjectStructure
    {
        /// <summary>
        /// A property named, for example, "BelobSpecified" is paired with the felt whose OioNavn is
        /// "Belob".
        /// </summary>
        private const string SpecifiedPropertySuffix = "Specified";

        private readonly List<ICompoundFeltInfo> _felter;
        private readonly List<IObjectInfo> _unusedProperties;

        public FeltObjectStructure(IEnumerable<ICompoundFeltInfo> felter)
        {
            if (felter == null) throw new ArgumentNullException(nameof(felter));

            // The sequence is materialized once, so matching and later searches update and read
            // the same felt objects.
            _felter = felter.ToList();
            _unusedProperties = new List<IObjectInfo>();
        }

        public void MatchFelterWithObjectStructure(ITypeTree root)
        {
            // This is materialized because it is enumerated twice: once for matching and once for
            // the Except below.
            var objInfos = root.ObjectInfos().ToList();
            MatchOioInfoWithFelter(objInfos, _felter);
            //Find unused objectinfos
            _unusedProperties.Clear();
            // Except compares with Equals and also drops duplicates. If nothing matched, every
            // property ends up in the list.
            var unused = objInfos.Except(_felter.Where(x=>x.ObjectInfo != null).Select(x=>x.ObjectInfo));

            _unusedProperties.AddRange(unused);
        }

        public IEnumerable<ICompoundFeltInfo> Find(List<IObjectInfo> properties)
        {
            // Felts without an ObjectInfo are filtered out, so the Equals call in
            // DoFindMatchingFelter never runs on a null.
            return DoFindMatchingFelter(properties, _felter.Where(x => x.ObjectInfo != null));
        }

        public IEnumerable<ICompoundFeltInfo> Find(IObjectInfo info)
        {
            return Find(info.AsEnumerable().ToList());
        }
        internal static void MatchOioInfoWithFelter(List<IObjectInfo> infos, List<ICompoundFeltInfo> felter)
        {
            foreach (var info in infos)
            {
                if (info.Name.EndsWith(SpecifiedPropertySuffix))
                {
                    var index = info.Name.Length - SpecifiedPropertySuffix.Length;
                    var nameWithoutSpecified = info.Name.Substring(0, index);
                    // Only the first felt with that exact name gets the companion. A name with no
                    // felt is silently skipped.
                    felter.FirstOrDefault(x => x.OioNavn == nameWithoutSpecified)?.SetSpecified(info);
                }
                else
                {
                    // StartsWith wont work. Nessessary to use FirstOrDefault(IsMatchingOioNavn)
                    felter.FirstOrDefault(x => IsMatchingOioNavn(x, info))?.SetInfo(info);
                }
            }

        }

        /// <summary>
        /// Results come in felt order. A felt is yielded once for each equal entry in objectInfos,
        /// so duplicate entries give duplicate results.
        /// </summary>
        internal static IEnumerable<ICompoundFeltInfo> DoFindMatchingFelter(List<IObjectInfo> objectInfos, IEnumerable<ICompoundFeltInfo> felterWithObjectInfos)
        {
            foreach (var compoundFeltInfo in felterWithObjectInfos)
            {
                foreach (var info in objectInfos)
                {
                    if (compoundFeltInfo.ObjectInfo.Equals(info))
                    {
                        yield return compoundFeltInfo;
                    }
                }
            }
        }

        internal static bool IsMatchingOioNavn(ICompoundFeltInfo feltInfo, IObjectInfo objectInfo)
        {
            // A name with a slash matches the end of the full path; for example, "Parent/Name"
            // matches Path "Root/Parent/Name". A name without one must equal the property name
            // exactly.
            if (feltInfo.OioNavn.Contains('/'))
            {
                return objectInfo.Path.EndsWith(feltInfo.OioNavn);
            }
            return feltInfo.OioNavn == objectInfo.Name;
        }
    }
}
