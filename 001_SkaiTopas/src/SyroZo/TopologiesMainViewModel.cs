/*
 * Wraps each loaded group in a TopologiesGroupViewModel once, at construction, and exposes them
 * read-only in the given order.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// Root object containing one collection of TopologiesGroup.
    public class TopologiesMainViewModel
    {
        readonly ReadOnlyCollection<TopologiesGroupViewModel> _topologiesGroups;
        public TopologiesMainViewModel(TopologiesGroup[] topologiesGroups)
        {
            // ToList runs the query at once, so each group's node tree is built here.
            _topologiesGroups = new ReadOnlyCollection<TopologiesGroupViewModel>(
                    (from item in topologiesGroups
                     select new TopologiesGroupViewModel(item)).ToList());
        }

        public ReadOnlyCollection<TopologiesGroupViewModel> TopologiesGroups
        {
            get { return _topologiesGroups; }
        }
    }
}
