/*
 * A BaseTree restricted to ITreeNodeBase_List nodes that also implements ITree_List.
 */
namespace Utility.TreeModel
{
    public abstract class BaseTree_List<TNode> : BaseTree<TNode>, ITree_List<TNode>
        where TNode : class, ITreeNodeBase_List<TNode>
    {
    }
}
