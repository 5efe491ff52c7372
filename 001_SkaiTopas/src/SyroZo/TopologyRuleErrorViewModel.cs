using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// <summary>
    /// Represents ViewModel for RuleError object.
    /// </summary>
    public class TopologyRuleErrorViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Leaf node of the tree. The tooltip names the mouse actions, and the parent sets
        /// ErrorDescription after construction.
        /// </summary>
        public TopologyRuleErrorViewModel(TopologyRuleError ruleError, TopologyRuleViewModel parentTopologyRule)
            : base(parentTopologyRule, false)
        {
            RuleError = ruleError;
            ToolTipMessage = "Spustelk kairįjį pelės klavišą žymekliui arba dešinįjį objektams priartinti.";
        }

        /// <summary> Gets or sets rule error description. </summary>
        public string ErrorDescription { get; set; }

        public TopologyRuleError RuleError { get; }

    }
}
