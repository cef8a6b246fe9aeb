/*
 * Builds an instance of T from a skema's fields. Each usable field is matched to a property in a
 * reflected type tree of T, the instance is filled, and the tree's empty branches are then pruned.
 * A new type tree is resolved on each call, so no tree state carries over between conversions.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Model
{
	internal class TypeConverter<T> : ITypeConverter<T> where T : class, new()
	{
		private readonly IOioTypeConverter _converter;
		private static readonly ILog Log = LogManager.GetLogger(typeof(TypeConverter<T>));

		public TypeConverter(IOioTypeConverter converter)
		{
			_converter = converter ?? throw new ArgumentNullException(nameof(converter));
		}

		public T Convert(Skema skema)
		{
			return Convert(skema, ResolveTypeTree(), _converter);
		}

		private ITypeTree ResolveTypeTree()
		{
			return TypeTree.ResolveTypeTree(typeof(T));
		}

		internal static T Convert(Skema skema, ITypeTree tree, IOioTypeConverter oioTypeConverter)
		{
			// Only fields that have an OIO name, are not invalidated by a field relation, are
			// present in the data XML and are marked for reporting take part.
			var relevantFelter = skema.Felter.Select(x => new CompoundFeltInfo(x, oioTypeConverter)).Where(CanUpdateFelt).ToList();
			IFeltObjectStructure feltObjectStructure = new FeltObjectStructure(relevantFelter);
			feltObjectStructure.MatchFelterWithObjectStructure(tree);
			var matched = relevantFelter.Where(x => x.ObjectInfo != null).ToList();
			relevantFelter.Except(matched).ToList().ForEach(x => Log.Debug("Unmatched felt: " + x.OioNavn + ", feltnummer: " + x.Felt.FeltNummer));

			var mainInstance = new T();
			tree.FillObjectStructure(mainInstance, feltObjectStructure);
			tree.Prune();
			// Fields matched to a property but still in the unknown status after filling are
			// logged as errors; unmatched fields were only logged at debug level.
			matched.Where(x => x.FeltStatusEnum == FeltStatusEnum.Unkown).ToList().ForEach(x => Log.Error("Felt found but not used. Feltnummer: " + x.Felt.FeltNummer + ". DebugInfo: " + x.DebugInfo));
			return mainInstance;


			bool CanUpdateFelt(ICompoundFeltInfo feltInfo)
			{
				if (feltInfo.OioNavn.Length == 0)
				{
					return false;
				}
				var felt = feltInfo.Felt;
				if (felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation))
				{
					return false;
				}
				return felt.InDataXml && felt.Indberet;
			}
		}
	}
}
