/*
 * Tree node for one checked rule, with one child per error in its ErrorList.
 */
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;


namespace SkaiTopas
{
    /// View model displaying Rule object.
    public class TopologyRuleViewModel : TreeViewItemViewModel
    {
        readonly Rule _rule;
        public TopologyRuleViewModel(Rule rule, TopologyViewModel parentTopology)
            : base(parentTopology, false)
        {
            _rule = rule;

            int counter = 0;
            // ErrorList must be non-null, i.e. CheckRule ran while the rule was enabled; children
            // are numbered from 1 in set enumeration order.
            foreach (TopologyRuleError ruleError in _rule.ErrorList)
            {
                counter++;
                TopologyRuleErrorViewModel trevm = new TopologyRuleErrorViewModel(ruleError, this);
                trevm.ErrorDescription = "Galima klaida Nr. " + counter;
                Children.Add(trevm);
            }
        }

        public string Description
        {
            get
            {
                return _rule.Description;
            }
        }
    }
}
