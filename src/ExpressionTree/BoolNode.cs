/*
 * Abstract base of nodes whose execution leaves a boolean result in Value.
 */
namespace Utility.ExpressionTree {

    public abstract class BoolNode : ExpTreeNode {
        public bool Value { get; protected set; }

    }
}
