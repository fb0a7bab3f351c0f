using System;
using System.Collections;
using System.Collections.Generic;

namespace Utility.TreeModel
{
    public interface ITreeNode
    {
        ITreeNode Parent { get; }
        /// <summary>
        /// Read-only view, so callers cannot change children through it; Internal members do that.
        /// </summary>
        IReadOnlyCollection<ITreeNode> Children { get; }
    }

    public interface ITreeNode_Callbacks : ITreeNode
    {
        void OnAddChild(ITreeNode child);
        void OnRemoveChild(ITreeNode child);
        void OnAdded(ITreeNode parent);
        void OnRemoved(ITreeNode parent);
        void OnDestroy();

        /// <summary>
        /// Separate from OnAdded and OnRemoved, so the parent link can be set without those
        /// callbacks firing.
        /// </summary>
        void SetParent(ITreeNode parent);
    }

    public interface ITreeNode_CreateNode<out TChild> : ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        TChild CreateNode();
    }

    public interface ITreeNode_DataCache : ITreeNode
    {
        TreeNodeStructDataCache DataCache { get; }
    }

    public interface ITreeNode_Decorator : ITreeNode_ReadOnlyDecorator
    {
        /// <summary>
        /// Check with CanRemoveChild before calling InternalRemove; the internal call takes no
        /// argument to check.
        /// </summary>
        bool CanRemoveChild(ITreeNode child);

        void InternalRemove();
    }
    public interface ITreeNode_Decorator<TChild> : ITreeNode_Decorator, ITreeNode_ReadOnlyDecorator<TChild>, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        /// <summary>
        /// Check with CanAddChild before calling InternalAdd.
        /// </summary>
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

    public interface ITreeNode_KeySet : ITreeNode
    {
        void SetKey(string key);
    }



    public interface ITreeNode_List : ITreeNode_ReadOnlyList
    {
        /// <summary>
        /// The index is passed along with the child, so the check can depend on position as well as
        /// node.
        /// </summary>
        bool CanRemoveChild(ITreeNode child, int index);

        void InternalRemove(int index);

        /// <summary>
        /// Sets the slot to null without removing it, so later indices stay the same;
        /// InternalRemove removes the slot.
        /// </summary>
        void InternalSetChildNull(int index);
    }



    public interface ITreeNode_List<TChild> : ITreeNode_List, ITreeNode_ReadOnlyList<TChild>, ITreeNode_Child<TChild>
        where TChild : class, ITreeNode
    {
        /// <summary>
        /// The index lets a check cover both appending and inserting at a position.
        /// </summary>
        bool CanAddChild(TChild child, int index);

        void InternalAdd(TChild child);
        void InternalInsert(TChild child, int index);
        /// <summary>
        /// Set replaces the child at an existing index; Insert adds one there.
        /// </summary>
        void InternalSet(TChild child, int index);
    }
    public interface ITreeNode_ReadOnlyDecorator : ITreeNode
    {
        ITreeNode Child { get; }
    }


    public interface ITreeNode_ReadOnlyList : ITreeNode
    {
        ITreeNode InternalGetChild(int index);
    }
    public interface ITreeNode_StructData : ITreeNode
    {
        /// <summary>
        /// This Root comes from the structural data, apart from ITree.Root.
        /// </summary>
        ITreeNode Root { get; }
        int Depth { get; }
        int Height { get; }
        int SubTreeSize { get; }
    }
    public interface ITreeNode_TransferData : ITreeNode
    {
        object ToData();

        /// <summary>
        /// Returns false when the data is not applied; isOverride controls whether existing values
        /// are replaced.
        /// </summary>
        bool FromData(object data,string key,bool isOverride);
    }

    public interface ITreeSettingObject
    {
        ITreeNode Root { get; }

        ITreeNode CreateNode();
    }

    public interface ITreeNode_Dict :ITreeNode_ReadOnlyDict
    {
        /// <summary>
        /// The key takes the place of the list index from ITreeNode_List.
        /// </summary>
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
        /// <summary>
        /// Keys are listed on their own so callers can walk the dict without the child collection.
        /// </summary>
        IEnumerable<string> Keys { get; }
    }
}
