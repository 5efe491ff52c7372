/*
 * Builds a WPF tree-view model of topology check results. TreeViewItemViewModel supplies the
 * parent link, child collection, expansion and selection state, background brush and tooltip, all
 * raising PropertyChanged, plus optional lazy loading through a shared placeholder child.
 * TopologiesMainViewModel wraps each checked TopologiesGroup, and each level's constructor builds
 * the next level eagerly. Only topologies and enabled rules that have errors are kept, down to one
 * node per rule error. The models only read results already stored by the checks.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

#region Clipper

using ClipperLib;

#endregion

#region WPF

using System.Windows.Media;

#endregion

using DoublePoint = ClipperLib.DoublePoint;
using Mat2d = ZwSoft.ZwCAD.Geometry.Matrix2d;
using ZMatr3D = ZwSoft.ZwCAD.Geometry.Matrix3d;
using ZCADApp = ZwSoft.ZwCAD.ApplicationServices;   // Reikia del tada, kad butu nuoroda i Aplikacija
using ZCAD = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZMatrix3d = ZwSoft.ZwCAD.Geometry.Matrix3d;
using ZCADRun = ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
	public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        #region Data

        // If you want to hookup TreeView to your data:
        // Because the TreeView does not require any specific type of data. 
        // It's perfectly fine to derive from this class and add your own properties to wrap your data. 
        // There's no need to create another data structure.

        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        readonly ObservableCollection<TreeViewItemViewModel> _children;
        readonly TreeViewItemViewModel _parent;

        bool _isExpanded;
        bool _isSelected;
        Brush _backgroundColor;
        string _toolTipMessage;


        #endregion // Data

        #region Constructor

        /// <summary>
        /// With lazyLoadChildren set, the node starts with the shared placeholder as its only
        /// child, so the tree shows an expander before the real children exist. Every subclass here
        /// passes false.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;

            _children = new ObservableCollection<TreeViewItemViewModel>();

            if (lazyLoadChildren)
                _children.Add(DummyChild);

            _backgroundColor = Brushes.Transparent;
        }

        // This is used to create the DummyChild instance.
        TreeViewItemViewModel()
        {
        }

        #endregion // Constructor

        #region Presentation Members

        #region Children

        /// <summary>
        /// Returns the logical child items of this object.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        #endregion // Children

        #region HasDummyChild

        /// <summary>
        /// Returns true if this object's Children have not yet been populated.
        /// </summary>
        public bool HasDummyChild
        {
            // The placeholder is compared by reference against the single static instance.
            get { return this.Children.Count == 1 && this.Children[0] == DummyChild; }
        }

        #endregion // HasDummyChild

        #region IsExpanded

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            // Expanding a node also sets IsExpanded on its parent, which recurses up to the root.
            // The placeholder check runs on every assignment, so even a collapse triggers
            // LoadChildren once if the placeholder is still present.
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;

                // Lazy load the child items, if necessary.
                if (this.HasDummyChild)
                {
                    // The placeholder is removed before LoadChildren, so an override adds to an
                    // empty collection.
                    this.Children.Remove(DummyChild);
                    this.LoadChildren();
                }
            }
        }

        #endregion // IsExpanded

        #region IsSelected

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion // IsSelected




        #region LoadChildren

        /// <summary>
        /// Invoked when the child items need to be loaded on demand.
        /// Subclasses can override this to populate the Children collection.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        #endregion // LoadChildren


        #region Parent

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        #endregion // Parent

        #region BackgroundColor

        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                // Brushes are compared by reference, so assigning the same shared brush again
                // raises no notification.
                if (value != _backgroundColor)
                {
                    _backgroundColor = value;
                    this.OnPropertyChanged("BackgroundColor");
                }
            }
        }

        #endregion // BackgroundColor

        #region ToolTipMessage

        public string ToolTipMessage
        {
            get { return _toolTipMessage; }
            set
            {
                if (value != _toolTipMessage)
                {
                    _toolTipMessage = value;
                    this.OnPropertyChanged("ToolTipMessage");
                }
            }
        }

        #endregion // ToolTipMessage

        #endregion // Presentation Members

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members

    }

    /// <summary>
    /// Top of the tree: one group node per TopologiesGroup passed in, fixed at construction.
    /// </summary>
    public class TopologiesMainViewModel
    {
        readonly ReadOnlyCollection<TopologiesGroupViewModel> _topologiesGroups;

        public TopologiesMainViewModel(TopologiesGroup[] topologiesGroups)
        {
            _topologiesGroups = new ReadOnlyCollection<TopologiesGroupViewModel>(
                (from loc in topologiesGroups select new TopologiesGroupViewModel(loc)).ToList());
        }

        public ReadOnlyCollection<TopologiesGroupViewModel> TopologiesGroups
        {
            get { return _topologiesGroups; }
        }

    }

    public class TopologiesGroupViewModel : TreeViewItemViewModel
    {
        readonly TopologiesGroup _topologiesGroup;

        public TopologiesGroupViewModel(TopologiesGroup topologiesGroup)
        : base(null, false)
        {
            _topologiesGroup = topologiesGroup;

            // Reads Topologies directly, so the group must have loaded its settings file and run
            // its checks. Only topologies with at least one error get a child node.
            foreach (Topology topology in _topologiesGroup.Topologies.topologies)       // TopologyViewModel
            {
                if (topology.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyViewModel(topology, this));
                }
            }

            // Light green marks a group whose summed error count is zero.
            if (_topologiesGroup.Topologies.ErrorCount == 0)      // Jei suvestineje topologijų klaidų nėra, pažymim kad tai gerai
            {
                BackgroundColor = Brushes.LightGreen;
                
            }
            else
            {
                BackgroundColor = Brushes.Transparent;
            }
        }

        public string Header
        {
            // Returns the group's current Header on each read.
            get { return _topologiesGroup.Header; }
        }
    }


    public class TopologyViewModel : TreeViewItemViewModel
    {
        readonly Topology _topology;

        public TopologyViewModel(Topology topology, TopologiesGroupViewModel parentTopologiesGroup)
        : base(parentTopologiesGroup, false)
        {
            _topology = topology;

            foreach (var topologyRule in topology.rules)
            {
                // Only rules that ran (enabled true) and found errors are shown. Disabled rules
                // are skipped here, so their null ErrorList is never iterated.
                if (topologyRule.enabled == true && topologyRule.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyRuleViewModel(topologyRule, this));       // Id. parametrai perduodami kurianmam objektui
                }
            }
        }

        public string Name
        {
            // Example: a topology named Keliai with 3 errors shows as Keliai(3), with no space
            // before the parenthesis.
            get { return _topology.name + "(" + _topology.ErrorCount + ")"; }
        }

    }

    

    public class TopologyRuleViewModel : TreeViewItemViewModel
    {
        readonly Rule _rule;

        public TopologyRuleViewModel(Rule rule, TopologyViewModel parentTopology)
        : base(parentTopology, false)
        {
            _rule = rule;

            // Errors are numbered from 1 in the set's enumeration order, giving Galima klaida Nr.
            // 1, Nr. 2 and so on.
            int ErrorsCounter = 0;
            foreach (var RuleError in _rule.ErrorList)
            {
                ErrorsCounter += 1;
                TopologyRuleErrorViewModel TRwVM = new TopologyRuleErrorViewModel(RuleError, this);
                TRwVM.ErrorDescription = "Galima klaida Nr. " + ErrorsCounter;
                this.Children.Add(TRwVM);

            }
        }

        public string Description
        {
            get { return _rule.Description; }
        }

    }


    // Topologines klaidos sarasas
    public class TopologyRuleErrorViewModel : TreeViewItemViewModel
    {
        #region Constructor

        /// <summary>
        /// Keeps the error so the view can reach its BadObjects and ErrorMarker ids. The tooltip
        /// text is the same for every error node.
        /// </summary>
        public TopologyRuleErrorViewModel(TopologyRuleError ruleError, TopologyRuleViewModel parentTopologyRule)
            : base(parentTopologyRule, false)
        {
            RuleError = ruleError;
            ToolTipMessage = "Spustelk kairįjį pelės klavišą žymekliui arba dešinįjį objektams priartinti.";
        }

        #endregion 

        #region Properties

        public string ErrorDescription
        {
            get; set;
        }

        public TopologyRuleError RuleError
        {
            get;
        }

        #endregion // Properties
        
    }
}
