/*
 * Mirrors a type's public property structure as a tree, built by reflection: simple-typed
 * properties stay on their node, and other properties become child nodes. ResolveTypeTree must
 * build the structure first, since the other members throw until a node is resolved.
 * FillObjectStructure then creates an instance for every child node and sets simple values from
 * the matched fields. Prune afterwards removes nodes that ended up with no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Model
{
	internal class TypeTree : ITypeTree
	{
		private readonly IObjectInfo _objectInfo;
		private readonly List<IObjectInfo> _simpleProperties;
		private readonly Type _type;
		private readonly List<TypeTree> _typeTrees;
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Set by Delete; Prune skips nodes marked deleted.
		/// </summary>
		private bool _deleted;
		private TypeTree _parent;
		/// <summary>
		/// Set once per node by SetResolved during ResolvePropertyStructure.
		/// </summary>
		private bool _propertiesResolved;


		private TypeTree(IObjectInfo objectInfo) : this(objectInfo.PropertyType)
		{
			_objectInfo = objectInfo;
		}

		private TypeTree(Type type)
		{
			_type = type;
			_simpleProperties = new List<IObjectInfo>();
			_typeTrees = new List<TypeTree>();
		}

		/// <summary>
		/// A node is empty only when all its children are empty, none of its simple properties has
		/// a value, and its own property has no simple value. The root has no object info, so it
		/// never counts as empty and is never deleted.
		/// </summary>
		private bool IsEmptyXml
		{
			get
			{
				if (_typeTrees.Any(x => !x.IsEmptyXml))
				{
					return false;
				}

				if (_simpleProperties.Any(x => !x.IsEmpty))
				{
					return false;
				}

				if (_objectInfo == null)
				{
					return false;
				}
				return !_objectInfo.HasSimpleValue;
			}
		}

		public IEnumerable<IObjectInfo> ObjectInfos()
		{
			if (!_propertiesResolved)
			{
				throw new InvalidOperationException("!_propertiesResolved");
			}
			if (_objectInfo != null)
			{
				yield return _objectInfo;
			}
			foreach (var x in _simpleProperties)
			{
				yield return x;
			}
			foreach (var x in _typeTrees.SelectMany(typeTree => typeTree.ObjectInfos()))
			{
				yield return x;
			}
		}

		/// <summary>
		/// Repeats scan-and-delete until a pass finds no empty node. runCounter++ &lt;= 10 holds
		/// for counter values 0 to 10, so the twelfth pass that deletes something logs an error and
		/// stops.
		/// </summary>
		public void Prune()
		{
			var list = new List<TypeTree>();
			var runCounter = 0;
			while (true)
			{
				list.Clear();
				var all = RecursiveTypeTrees().Where(x => !x._deleted).ToList();
				list.AddRange(all.Where(tree => tree.IsEmptyXml));
				if (!list.Any())
				{
					return;
				}

				list.ForEach(tree => tree.Delete());

				if (runCounter++ <= 10)
				{
					continue;
				}
				Log.Error("Pruning seems caught in recursive loop GetType.Prune");
				return;
			}
		}

		public void FillObjectStructure(object obj, IFeltObjectStructure feltObjectStructure)
		{
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}
			if (!_propertiesResolved)
			{
				throw new InvalidOperationException("(!_childrenResolved");
			}
			try
			{
				DoFillObjectStructure(this, obj, feltObjectStructure);
			}
			catch (Exception e)
			{
				// Any failure, including the NotImplementedException for array properties, is only
				// logged, so the caller gets back a partly filled object.
				var message = "DoFillObjectStructure failed: " + e.Message + ", " + e?.InnerException?.Message;
				Log.Error(message);
			}
		}

		private void Delete()
		{
			// Detaching the node from its parent means later walks from the root no longer reach
			// it or its children.
			_objectInfo?.Delete();
			_parent?.Remove(this);
			_deleted = true;
		}

		private void Remove(TypeTree typeTree)
		{
			_typeTrees.Remove(typeTree);
		}

		private IEnumerable<TypeTree> RecursiveTypeTrees()
		{
			if (!_propertiesResolved)
			{
				throw new InvalidOperationException("!_propertiesResolved");
			}
			// Only nodes with object info are yielded, which leaves out the root; children are
			// walked depth-first.
			if (_objectInfo != null)
			{
				yield return this;
			}
			foreach (var item in _typeTrees.SelectMany(x => x.RecursiveTypeTrees()))
			{
				yield return item;
			}
		}

		internal static TypeTree ResolveTypeTree(Type type)
		{
			var tree = new TypeTree(type);
			ResolvePropertyStructure(tree);
			return tree;
		}

		/// <summary>
		/// Holds only the parent's name and the node's own name, not the full chain. A property B
		/// under property A gives "A/B", and a property A on the root gives "/A", since the root
		/// has no name.
		/// </summary>
		private string Path => _parent?.NameFromInfoOrNull + "/" + NameFromInfoOrNull;
		private string NameFromInfoOrNull => _objectInfo?.Name;

		private static void ResolvePropertyStructure(TypeTree mainTree)
		{
			// Breadth-first walk: each node's public properties are read and split, and each
			// non-simple property is queued as a new child node whose own properties are read
			// later.
			var queue = new Queue<TypeTree>();
			queue.Enqueue(mainTree);
			while (queue.Count > 0)
			{
				var currentTypeTree = queue.Dequeue();
				var typeTreePath = currentTypeTree.Path;
				var objInfos = currentTypeTree._type.GetProperties().Select(propertyInfo => new ObjectInfo(propertyInfo, typeTreePath)).ToList();
				foreach (var objInfo in objInfos)
				{
					if (objInfo.IsSimpleType)
					{
						currentTypeTree._simpleProperties.Add(objInfo);
					}
					else
					{
						var childTypeTree = new TypeTree(objInfo) { _parent = currentTypeTree };
						currentTypeTree._typeTrees.Add(childTypeTree);
						queue.Enqueue(childTypeTree);
					}
				}
				currentTypeTree.SetResolved();
			}
		}

		private void SetResolved()
		{
			if (_propertiesResolved)
			{
				// Building the same node twice would duplicate its property lists, so a second
				// call throws.
				throw new InvalidOperationException("We should only do ResolvePropertyStructure once for each type TypeTree");
			}
			_propertiesResolved = true;
		}

		private static void DoFillObjectStructure(TypeTree mainTree, object mainInstance, IFeltObjectStructure feltObjectStructure)
		{
			// Depth-first walk with an explicit stack. Each child node gets a fresh instance from
			// Activator.CreateInstance, which needs a public parameterless constructor, and that
			// instance is set on the parent before the child's own children are handled. Each
			// node's simple properties are then set from the fields matched to them.
			var stack = new Stack<Tuple<TypeTree, object>>();
			stack.Push(new Tuple<TypeTree, object>(mainTree, mainInstance));
			while (stack.Count > 0)
			{
				var tuple = stack.Pop();
				var typeTree = tuple.Item1;
				var instance = tuple.Item2;
				foreach (var childTree in typeTree._typeTrees)
				{
					if (childTree._type.IsArray)
					{
						throw new NotImplementedException("Array types are not implemented");
					}
					var childInstance = Activator.CreateInstance(childTree._type);
					childTree._objectInfo.SetValue(instance, childInstance);
					stack.Push(new Tuple<TypeTree, object>(childTree, childInstance));
				}
				foreach (var feltInfo in feltObjectStructure.Find(typeTree._simpleProperties))
				{
					feltInfo.UpdateSimpleValue(instance);
				}
			}
		}
	}
}
