/*
 * Base for tree nodes: it holds children, a parent link, and expansion, selection, background and
 * tooltip state, raising PropertyChanged when any of the last four change. A node built with lazy
 * loading starts with one shared placeholder child, which the first expansion swaps for the real
 * children from LoadChildren.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace SkaiTopas
{
    /// <summary>
    /// Base class for all ViewModel classes displayed by TreeViewItems.
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One shared placeholder instance, so HasDummyChild can test by reference.
        /// </summary>
        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        readonly ObservableCollection<TreeViewItemViewModel> _children;
        readonly TreeViewItemViewModel _parent;

        bool _isExpanded;
        bool _isSelected;
        Brush _backgroundColor;
        string _toolTipMessage;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;

            _children = new ObservableCollection<TreeViewItemViewModel>();

            // Every subclass here passes false, so their children are added directly in their
            // constructors.
            if (lazyLoadChildren)
                _children.Add(DummyChild);

            _backgroundColor = Brushes.Transparent;
        }

        // This is used to create the DummyChild instance.
        private TreeViewItemViewModel()
        {
        }

        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public bool HasDummyChild
        {
            get { return this.Children.Count == 1 && this.Children[0] == DummyChild; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Expanding a node also expands its parent, and so every ancestor up to the root;
                // this runs even when the value was unchanged.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;

                // The placeholder is removed before LoadChildren so the loaded children are not
                // mixed with it; HasDummyChild is false afterwards, so loading happens once.
                if (this.HasDummyChild)
                {
                    this.Children.Remove(DummyChild);
                    this.LoadChildren();
                }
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
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Does nothing in the base class; lazy-loading subclasses fill Children here.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (value != _backgroundColor)
                {
                    _backgroundColor = value;
                    this.OnPropertyChanged("BackgroundColor");
                }
            }
        }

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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribers receive only the property name; the setters call it only when the stored
        /// value actually changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
