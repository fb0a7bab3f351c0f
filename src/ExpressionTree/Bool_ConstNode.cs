/*
 * Registered constant boolean node: Init stores the parameter, and each execution copies it into
 * Value.
 */
namespace Utility.ExpressionTree {

    [ExpTreeNode(key: "Bool_Const", showname: "常量", paramType: typeof(bool), order = -10000)]
    [Tags("Standard")]
    public class Bool_ConstNode : BoolNode {
        private bool value;

        protected override void OnExecute(ExpTreeContext context) {
            Value = value;
        }

        public override void Init(object param) {
            // Any parameter that is not a bool, including null, falls back to false.
            value = param is bool b ? b : false;
        }

        protected override string GetNodeInfo() {
            return value.ToString();
        }
    }
}
