/*
 * Control node that executes every child in index order with the same context.
 */
namespace Utility.ExpressionTree {
    [ExpTreeNode_Control(key: "Group", showname: "组", paramType: null)]
    [Tags("Standard")]
    public class GroupNode : ControlNode {
        protected override void OnExecute(ExpTreeContext context) {
            // With no children it does nothing.
            for (int i = 0; i < ChildCount; i++) {
                var child = GetChild(i);
                child.Execute(context);
            }
        }
    }
}
