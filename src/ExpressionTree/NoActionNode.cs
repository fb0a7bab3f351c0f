/*
 * Registered action node that does nothing, usable as an empty branch.
 */
namespace Utility.ExpressionTree {

    [ExpTreeNode(key: "NoAction", showname: "无", paramType: null, order = -10000)]
    [Tags("Standard")]
    public class NoActionNode : ActionNode {
        protected override void OnExecute(ExpTreeContext context) {

        }
    }
}
