/*
 * Control node choosing between two action branches by a boolean condition.
 */
namespace Utility.ExpressionTree {
    /// <summary> 若 </summary>
    [ExpTreeNode_Control(key: "If", showname: "若", paramType: null)]
    [Tags("Standard")]
    public class IfNode : ControlNode {
        protected override void OnExecute(ExpTreeContext context) {
            // Children are fixed by position: 0 is the condition, 1 the then branch, 2 the else
            // branch; a node of the wrong kind fails the cast.
            var cond = (BoolNode)GetChild(0);
            var thenAction = (ActionNode)GetChild(1);
            var elseAction = (ActionNode)GetChild(2);
            cond.Execute(context);
            if (cond.Value)
                thenAction.Execute(context);
            else
                elseAction.Execute(context);
        }
    }
}
