/*
 * A BaseTree restricted to ITreeNodeBase_Dict nodes that also implements ITree_Dict.
 */
namespace Utility.TreeModel
{
    public abstract class BaseTree_Dict<TNode> : BaseTree<TNode>, ITree_Dict<TNode>
        where TNode : class, ITreeNodeBase_Dict<TNode>
    {
    }
}
