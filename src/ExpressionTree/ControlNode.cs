/*
 * Abstract action base for nodes that decide how their children execute.
 */
namespace Utility.ExpressionTree {

    public abstract class ControlNode : ActionNode {
    }

}
