/*
 * Control node that tries its case children in order and stops after the first whose condition
 * passed.
 */
namespace Utility.ExpressionTree {

    [ExpTreeNode_Control(key: "Switch", showname: "分支", paramType: null)]
    [Tags("Standard")]
    public class SwitchNode : ControlNode {
        protected override void OnExecute(ExpTreeContext context) {
            for (int i = 0; i < ChildCount; i++) {
                // Every child must be a SwitchCaseNode; once a case matches, later cases are not
                // evaluated.
                var child = (SwitchCaseNode)GetChild(i);
                child.Execute(context);
                if (child.ConditionPassed) {
                    break;
                }
            }
        }
    }

}
