/*
 * Switch case node that runs its action child only when its boolean child is true, and exposes
 * that outcome.
 */
namespace Utility.ExpressionTree {

    [ExpTreeNode(key: "SwitchCase", showname: "分支节点", paramType: null)]
    [Tags("Standard")]
    public class SwitchCaseNode : ExpTreeNode {
        public bool ConditionPassed { get; private set; }

        protected override void OnExecute(ExpTreeContext context) {
            // Reset first so that a failing cast below leaves the flag false instead of the
            // previous run's result.
            ConditionPassed = false;
            var condition = (BoolNode)GetChild(0);
            var action = (ActionNode)GetChild(1);
            condition.Execute(context);
            ConditionPassed = condition.Value;
            if (ConditionPassed) {
                action.Execute(context);
            }
        }
    }

}
