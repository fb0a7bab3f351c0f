/*
 * Abstract base for value-less nodes used as branches and bodies.
 */
namespace Utility.ExpressionTree {

    public abstract class ActionNode : ExpTreeNode {

    }

}
