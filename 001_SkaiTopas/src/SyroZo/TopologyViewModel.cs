/*
 * Tree node for one topology, listing only enabled rules that found errors.
 */
namespace SkaiTopas
{
    /// View model displaying Topology object.
    public class TopologyViewModel : TreeViewItemViewModel
    {
        readonly Topology _topology;

        public TopologyViewModel(Topology topology, TopologiesGroupViewModel parentTopologiesGroup)
            : base(parentTopologiesGroup, false)
        {
            _topology = topology;

            foreach (Rule r in topology.rules)
            {
                // enabled == true also filters out null, though CheckRule sets null to true when
                // it runs.
                if (r.enabled == true && r.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyRuleViewModel(r, this));
                }
            }
        }

        public string Name
        {
            get
            {
                // Example: name "T" with 4 errors shows "T(4)", with no space.
                return (_topology.name + "(" + _topology.ErrorCount + ")");
            }
        }
    }
}
