/*
 * Registered constant integer node whose Init stores the parameter and whose execution publishes
 * it as Value.
 */
namespace Utility.ExpressionTree {

    [ExpTreeNode(key: "Int_Const", showname: "常量", paramType: typeof(int), order = -10000)]
    [Tags("Standard")]
    public class Int_ConstNode : IntNode {
        private int value;

        protected override void OnExecute(ExpTreeContext context) {
            Value = value;
        }

        public override void Init(object param) {
            // Null or non-int parameters become 0.
            value = param is int i ? i : 0;
        }

        protected override string GetNodeInfo() {
            return value.ToString();
        }
    }
}
