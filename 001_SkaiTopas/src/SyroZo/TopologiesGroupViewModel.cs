/*
 * Root tree node for one group: it adds a child node only for topologies with errors and shows a
 * light green background when the group's total is zero.
 */
using System.Windows.Media;

namespace SkaiTopas
{
    /// View model displaying TopologiesGroup as a collection of Topologies.
    public class TopologiesGroupViewModel : TreeViewItemViewModel
    {
        readonly TopologiesGroup _topologiesGroup;

        public TopologiesGroupViewModel(TopologiesGroup topologiesGroup)
            : base(null, false)
        {
            _topologiesGroup = topologiesGroup;

            // Requires a group whose Topologies is loaded and checked, since it reads topologies
            // and ErrorCount.
            foreach (Topology t in _topologiesGroup.Topologies.topologies)
            {
                if (t.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyViewModel(t, this));
                }
            }
            if (_topologiesGroup.Topologies.ErrorCount == 0)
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
            get
            {
                return _topologiesGroup.Header;
            }
        }
    }
}
