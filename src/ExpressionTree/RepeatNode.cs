/*
 * Control node that evaluates its integer child once, then runs its action child that many times.
 */
namespace Utility.ExpressionTree {
    [ExpTreeNode_Control(key: "Repeat", showname: "循环", paramType: null)]
    [Tags("Standard")]
    public class RepeatNode : ControlNode {
        protected override void OnExecute(ExpTreeContext context) {
            var count = (IntNode)GetChild(0);
            var action = (ActionNode)GetChild(1);

            count.Execute(context);
            var countValue = count.Value;
            // Zero or negative counts skip the action entirely; a count of 3 runs it three times.
            for (int i = 0; i < countValue; i++) {
                action.Execute(context);
            }
        }
    }
}
