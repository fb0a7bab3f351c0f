/*
 * Action node that logs its string parameter to the Unity console each time it executes.
 */
namespace Utility.ExpressionTree {
    [ExpTreeNode_Action(key: "Print", showname: "打印", paramType: typeof(string))]
    [Tags("Standard")]
    public class PrintNode : ActionNode {
        private string value;

        protected override void OnExecute(ExpTreeContext context) {
            UnityEngine.Debug.Log(value);
        }

        public override void Init(object param) {
            // A null or non-string parameter logs as an empty line.
            value = param as string ?? "";
        }

        protected override string GetNodeInfo() {
            return value ?? "";
        }
    }

}
