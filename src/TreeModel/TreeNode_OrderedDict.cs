/*
 * Mutable ordered-dictionary tree node. Every add and remove updates the key dictionary and the
 * ordered list together. Each child's nodeIndex is kept equal to its position in the list. Adding
 * appends to the end, and removing shifts the indices of all later children down by one.
 * Subclasses can veto changes through CanAddChild and CanRemoveChild.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Utility.PoolSystem;

namespace Utility.TreeModel
{
    public class TreeNode_OrderedDict<TNode> : BaseTreeNode_OrderedDict<TNode>,
        ITreeNodeBase_Dict<TNode> where TNode : TreeNode_OrderedDict<TNode>, ITreeNodeBase_Dict<TNode>
    {
        void ITreeNode_KeySet.SetKey(string key) => nodeKey = key;

        bool ITreeNode_Dict<TNode>.CanAddChild(TNode child, string key)
            => CanAddChild(child, key);

        bool ITreeNode_Dict.CanRemoveChild(ITreeNode child, string key)
            => CanRemoveChild((TNode) child, key);

        void ITreeNode_Dict<TNode>.InternalAdd(string key, TNode child)
        {
            // Dictionary.Add throws on a duplicate key before the list is touched, so a rejected
            // add leaves both collections unchanged.
            childDict.Add(key, child);
            // The index is taken before appending, so it equals the new slot. Example: with three
            // children, the new child gets index 3.
            child.nodeIndex = childList.Count;
            childList.Add(child);
        }

        void ITreeNode_Dict.InternalRemove(string key)
        {
            // The child is fetched before it leaves the dictionary, because GetChild looks it up
            // there.
            var child = GetChild(key);
            childDict.Remove(key);

            // The index is read before the list removal so it marks where the gap opens.
            var index = child.GetIndex();
            childList.Remove(child);
            // Every later child moves up one slot. Example: removing index 1 from [a, b, c, d]
            // changes c from 2 to 1 and d from 3 to 2.
            for (var i = index; i < childList.Count; i++)
            {
                ((TNode) childList[i]).nodeIndex--;
            }
        }

        protected virtual bool CanAddChild([NotNull] TNode child, [NotNull] string key) => true;
        protected virtual bool CanRemoveChild([NotNull] TNode child, [NotNull] string key) => true;

        public bool AddChild(string key, TNode child)
            => TreeNodeUtility.AddChild((ITreeNode_Dict<TNode>) this, key, child);
    }
}
