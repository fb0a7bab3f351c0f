/*
 * Abstract base of nodes whose execution leaves an integer result in Value.
 */
namespace Utility.ExpressionTree {
    public abstract class IntNode : ExpTreeNode {
        public int Value { get; protected set; }
    }
}
