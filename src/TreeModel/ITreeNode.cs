/*
 * Defines layered tree node contracts on top of ITreeNode, which gives only a parent and a
 * read-only child collection. Further interfaces add change callbacks, a structure cache, index or
 * key identity, and three child layouts: single child, indexed list and string-keyed dictionary.
 * Each layout comes in a read-only and a mutable form, where mutable forms pair Can checks with
 * Internal mutators. Base and Creator composites bundle these pieces for concrete nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Utility.TreeModel
{
    /// <summary>
    /// Base contract that most interfaces here extend; it offers no way to change structure.
    /// </summary>
    public interface ITreeNode
    {
        ITreeNode Parent { get; }
        IReadOnlyCollection<ITreeNode> Children { get; }
    }

    /// <summary>
    /// Parent-side hooks take the child and child-side hooks take the parent, so one add or remove
    /// can be reported from both ends; SetParent is the only member here that sets a parent.
    /// </summary>
    public interface ITreeNode_Callbacks : ITreeNode
    {
        void OnAddChild(ITreeNode child);
        void OnRemoveChild(ITreeNode child);
        void OnAdded(ITreeNode parent);
        void OnRemoved(ITreeNode parent);
        void OnDestroy();

        void SetParent(ITreeNode parent);
    }

    /// <summary>
    /// Factory for new children; covariance lets a creator of a derived child type be used as a
    /// creator of its base type.
    /// </summary>
    public interface ITreeNode_CreateNode<out TChild> : ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        TChild CreateNode();
    }

    public interface ITreeNode_DataCache : ITreeNode
    {
        TreeNodeStructDataCache DataCache { get; }
    }

    /// <summary>
    /// Mutable single-child node; InternalRemove takes no argument because there is only one child
    /// slot.
    /// </summary>
    public interface ITreeNode_Decorator : ITreeNode_ReadOnlyDecorator
    {
        bool CanRemoveChild(ITreeNode child);

        void InternalRemove();
    }
    /// <summary>
    /// CanAddChild and InternalAdd mirror the removal pair; TChild is invariant here because it is
    /// used as an input.
    /// </summary>
    public interface ITreeNode_Decorator<TChild> : ITreeNode_Decorator, ITreeNode_ReadOnlyDecorator<TChild>, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        bool CanAddChild(TChild child);

        void InternalAdd(TChild child);
    }

    public interface ITreeNode_Index : ITreeNode
    {
        int Index { get; }
    }

    public interface ITreeNode_IndexSet : ITreeNode_Index
    {
        void SetIndex(int index);
    }


    public interface ITreeNode_Key : ITreeNode
    {
        string Key { get; }
    }

    /// <summary>
    /// Unlike the index pair, ITreeNode_KeySet extends ITreeNode rather than ITreeNode_Key, so a
    /// type can set a key without exposing it; dictionary base nodes implement both.
    /// </summary>
    public interface ITreeNode_KeySet : ITreeNode
    {
        void SetKey(string key);
    }



    /// <summary>
    /// Mutable list node: removal is by index and is checked first with CanRemoveChild against both
    /// the child and the index.
    /// </summary>
    public interface ITreeNode_List : ITreeNode_ReadOnlyList
    {
        bool CanRemoveChild(ITreeNode child, int index);

        void InternalRemove(int index);

        void InternalSetChildNull(int index);
    }



    /// <summary>
    /// Typed list operations: CanAddChild takes the intended index, and a child can be appended,
    /// inserted at an index or set at an index.
    /// </summary>
    public interface ITreeNode_List<TChild> : ITreeNode_List, ITreeNode_ReadOnlyList<TChild>, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        bool CanAddChild(TChild child, int index);

        void InternalAdd(TChild child);
        void InternalInsert(TChild child, int index);
        void InternalSet(TChild child, int index);
    }
    public interface ITreeNode_ReadOnlyDecorator : ITreeNode
    {
        ITreeNode Child { get; }
    }


    /// <summary>
    /// Indexed child lookup; no count is defined here, so bounds come from Children or the
    /// implementer.
    /// </summary>
    public interface ITreeNode_ReadOnlyList : ITreeNode
    {
        ITreeNode InternalGetChild(int index);
    }
    public interface ITreeNode_StructData : ITreeNode
    {
        ITreeNode Root { get; }
        int Depth { get; }
        int Height { get; }
        int SubTreeSize { get; }
    }
    /// <summary>
    /// Round-trip conversion: ToData returns an object, and FromData reads one back with a key and
    /// an override flag and reports success as a bool.
    /// </summary>
    public interface ITreeNode_TransferData : ITreeNode
    {
        object ToData();

        bool FromData(object data,string key,bool isOverride);
    }

    public interface ITreeSettingObject
    {
        ITreeNode Root { get; }

        ITreeNode CreateNode();
    }

    public interface ITreeNode_Dict :ITreeNode_ReadOnlyDict
    {
        bool CanRemoveChild(ITreeNode child, string key);

        void InternalRemove(string key);
    }

    public interface ITreeNode_Dict<TChild> : ITreeNode_Dict, ITreeNode_ReadOnlyDict<TChild>, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        bool CanAddChild(TChild child, string key);

        void InternalAdd(string key, TChild child);
    }
    public interface ITreeNode_ReadOnlyDict : ITreeNode
    {
        ITreeNode InternalGetChild(string key);
        IEnumerable<string> Keys { get; }
    }

    /// <summary>
    /// Empty marker interfaces that carry the child or parent type at compile time; covariance lets
    /// a node typed with a derived type be viewed through its base type.
    /// </summary>
    public interface ITreeNode_Child<out TChild> : ITreeNode
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_Parent<out TParent> : ITreeNode
        where TParent : class, ITreeNode
    {
    }

    public interface ITreeNode_ReadOnlyList<out TChild> : ITreeNode_ReadOnlyList, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_ReadOnlyDict<out TChild> : ITreeNode_ReadOnlyDict, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_ReadOnlyDecorator<out TChild> : ITreeNode_ReadOnlyDecorator, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_CreatorList<TChild> : ITreeNode_List<TChild>, ITreeNode_CreateNode<TChild>
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_CreatorDict<TChild> : ITreeNode_Dict<TChild>, ITreeNode_CreateNode<TChild>
        where TChild : class, ITreeNode
    {
    }

    public interface ITreeNode_CreatorDecorator<TChild> : ITreeNode_Decorator<TChild>, ITreeNode_CreateNode<TChild>
        where TChild : class, ITreeNode
    {
    }

    /// <summary>
    /// A node whose parent and children are all TNode, and which keeps the tree up to date through
    /// the callbacks and its structure cache.
    /// </summary>
    public interface ITreeNodeBase<TNode> : ITreeNode_Parent<TNode>, ITreeNode_Child<TNode>, ITreeNode_Callbacks, ITreeNode_DataCache
        where TNode : class, ITreeNode
    {
    }

    /// <summary>
    /// Read-only nodes carry no callbacks and no cache, so a snapshot can be one.
    /// </summary>
    public interface ITreeNodeBase_ReadOnlyList<TNode> : ITreeNode_Parent<TNode>, ITreeNode_ReadOnlyList<TNode>, ITreeNode_Index
        where TNode : class, ITreeNode
    {
    }

    public interface ITreeNodeBase_ReadOnlyDict<TNode> : ITreeNode_Parent<TNode>, ITreeNode_ReadOnlyDict<TNode>, ITreeNode_Key
        where TNode : class, ITreeNode
    {
    }

    /// <summary>
    /// Full mutable list node: base callbacks and cache, a read-only list view, typed list
    /// mutations and a settable index.
    /// </summary>
    public interface ITreeNodeBase_List<TNode> : ITreeNodeBase<TNode>, ITreeNodeBase_ReadOnlyList<TNode>, ITreeNode_List<TNode>, ITreeNode_IndexSet
        where TNode : class, ITreeNode
    {
    }

    public interface ITreeNodeBase_Dict<TNode> : ITreeNodeBase<TNode>, ITreeNodeBase_ReadOnlyDict<TNode>, ITreeNode_Dict<TNode>, ITreeNode_KeySet
        where TNode : class, ITreeNode
    {
    }

    public interface ITreeNodeBase_CreatorList<TNode> : ITreeNodeBase_List<TNode>, ITreeNode_CreatorList<TNode>
        where TNode : class, ITreeNode
    {
    }

    public interface ITreeNodeBase_CreatorDict<TNode> : ITreeNodeBase_Dict<TNode>, ITreeNode_CreatorDict<TNode>
        where TNode : class, ITreeNode
    {
    }
}
