/*
 * Builds and holds a tree of view-model nodes for a hierarchical form display: a root node, one
 * node per group that has at least one visible form, and one child per visible form carrying its
 * visible fields. BuildViewModel assembles the tree from the data source and visibility query,
 * then walks it depth-first to alternate field background brushes between forms that have fields.
 * Nodes raise PropertyChanged for expansion and selection, and expanding a node also expands its
 * ancestors. VmBuilder is an entry point that pulls the data from an injected ISaProData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Model
{

    internal class SkemaVm : INotifyPropertyChanged
    {
        private readonly List<SkemaVm> _children;
        private readonly List<IFeltVm> _felter;
        private bool _isExpanded;
        private bool _isSelected;
        private SkemaVm _parent;
        private string _saproId;
        private string _skemanavn;

        public SkemaVm() {
            _children = new List<SkemaVm>();
            // Nodes start expanded, so a freshly built tree shows every level open.
            _isExpanded = true;
            _felter = new List<IFeltVm>();
        }

        internal virtual string SaProId
        {
            get { return _saproId; }
        }

        public List<SkemaVm> Children
        {
            get { return _children; }
        }

        public string Name
        {
            get { return _skemanavn; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                // This runs even when the value did not change, so setting true on an already
                // expanded node still propagates expansion up to the root; setting false never
                // touches ancestors.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public SkemaVm Root
        {
            // Follows parent links recursively; the node with no parent is the root.
            get { return Parent != null ? Parent.Root : this; }
        }

        public int Index
        {
            // Returns -1 for the root. Otherwise it is the position among siblings, found by
            // IndexOf, which uses reference equality because Equals is not overridden here.
            get { return Parent?.Children.IndexOf(this) ?? -1; }
        }

        public SkemaVm Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Depth-first pre-order walk of this node and its descendants, skipping only the tree's
        /// root.
        /// </summary>
        internal IEnumerable<SkemaVm> SkemaVmsRecursiveAndSelfWithoutRoot
        {
            get { return FlatView(this); }
        }

        public IEnumerable<IFeltVm> FelterVms
        {
            get { return _felter; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            return Name;
        }

        internal static SkemaVm BuildViewModel(
            ISkatData skatteyderData,
            ISkemaFeltVisibility query
        )
        {
            var root = new SkemaVm
            {
                _parent = null,
                _skemanavn = "root",
                _saproId = SkatteyderData.RootGuid.ToString()
            };

            foreach (var gruppe in skatteyderData.SkemaGrupperWithSkemaer().ToList())
            {
                // Groups with no visible forms are skipped, so the tree never contains an empty
                // group node.
                var skemaerIGruppenVisible = gruppe.Value.Where(query.IsSkemaVisible).ToList();
                if (skemaerIGruppenVisible.Any())
                {
                    var gruppenavn = gruppe.Key;

                    var skemaGruppeVm = new SkemaVm
                    {
                        _parent = root,
                        _skemanavn = gruppenavn,
                        _saproId = gruppenavn
                    };
                    root._children.Add(skemaGruppeVm);

                    skemaerIGruppenVisible.ForEach(baseSkema => CreateSkemaVm(skemaGruppeVm, baseSkema, query.IsFeltVisible));
                }
            }

            // Only 1 maps to Gainsboro; every other value, including -1, maps to AliceBlue.
            SolidColorBrush ResolveSolidColorBrush(int color)
            {
                switch (color)
                {
                    case 1:
                        return Brushes.Gainsboro;
                    default:
                        return Brushes.AliceBlue;
                }
            }

            // The value toggles between 1 and -1. Example: the first form with fields gets
            // Gainsboro, the next gets AliceBlue, the third Gainsboro again. Group nodes and forms
            // without fields hold no field view-models, so they do not flip the toggle.
            var color = 1;
            foreach (var skemaVm in root.SkemaVmsRecursiveAndSelfWithoutRoot)
                if (skemaVm.FelterVms.Any())
                {
                    foreach (var feltVm in skemaVm.FelterVms)
                        feltVm.BackgroundBrush = ResolveSolidColorBrush(color);
                    color = color * -1;
                }

            return root;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private IEnumerable<SkemaVm> FlatView(SkemaVm skemaVm)
        {
            // Root here is that of the instance running FlatView, the same root for every node
            // visited in one tree, so only the top node is left out.
            if (skemaVm != Root)
                yield return skemaVm;
            // SelectMany binds FlatView to this instance, so each recursive call keeps comparing
            // against the same root.
            foreach (var child in skemaVm.Children.SelectMany(FlatView))
                yield return child;
        }

        internal static void CreateSkemaVm(SkemaVm parent, IBaseSkema skema, Func<IFelt, bool> isFeltVisible)
        {
            var baseSkemaVm = new SkemaVm
            {
                _skemanavn = skema.Name,
                _parent = parent,
                _saproId = skema.SaProId
            };

            parent._children.Add(baseSkemaVm);
            // Keeps the form's field order, wrapping each field that passes the predicate in a new
            // FeltVm.
            baseSkemaVm._felter.AddRange(
                skema.Felter
                    .Where(felt => isFeltVisible(felt))
                    .Select(felt => new FeltVm(felt))
            );
        }

        internal class VmBuilder : IVmBuilder
        {
            private readonly ISaProData _saProData;

            public VmBuilder(ISaProData saProData)
            {
                // A null data source fails at construction rather than on the first build.
                _saProData = saProData ?? throw new ArgumentNullException(nameof(saProData));
            }

            /// <summary>
            /// Read on every build, so each call uses whatever data the ISaProData exposes at that
            /// moment.
            /// </summary>
            private ISkatteyderData SkatteyderData => _saProData.SkatteyderData;

            public SkemaVm BuildViewModel(ISkemaFeltVisibility query)
            {
                return SkemaVm.BuildViewModel(this.SkatteyderData, query);
            }
        }

    }

}
