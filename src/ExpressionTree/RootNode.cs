/*
 * Hidden root node that runs its first child, skipping this when GetChild(0) returns null.
 */
namespace Utility.ExpressionTree {
    [ExpTreeNode(key: "Root", showname: "根", paramType: null, hide = true)]
    [Tags("Standard")]
    public class RootNode : ControlNode {
        protected override void OnExecute(ExpTreeContext context) {
            GetChild(0)?.Execute(context);
        }
    }

}
