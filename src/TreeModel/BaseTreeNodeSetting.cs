/*
 * Read-only node view built from a tree node setting object when the setting initialises. OnInit
 * reads the parent, children, index, root, depth, height and subtree size from SettingObject and
 * maps each related node object to its setting through GetSetting(false). It stores the results as
 * a snapshot. The interface members expose that snapshot to the tree helpers, and the node also
 * serves as a read-only list of its children. The two-parameter class narrows SettingObject to the
 * concrete node object type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    public abstract class BaseTreeNodeSetting<TSelf>
        : Setting,
        ITreeNodeBase_ReadOnlyList<TSelf>,
        ITreeNode_StructData,
        IReadOnlyList<TSelf>
        where TSelf : BaseTreeNodeSetting<TSelf>, new()
    {
        #region Implement Interface

        #region Implement IReadOnlyList<TSelf>
        /// <summary>
        /// Count and both enumerators read ChildList, which is assigned only in OnInit, so they are
        /// usable only after initialisation.
        /// </summary>
        public int Count => ChildList.Count;

        TSelf IReadOnlyList<TSelf>.this[int index] => this.GetChild<TSelf>(index);

        IEnumerator<TSelf> IEnumerable<TSelf>.GetEnumerator()
        {
            return ChildList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ChildList.GetEnumerator();
        }
        #endregion

        #region Implement ITreeNode
        ITreeNode ITreeNode.Parent => Parent;
        IReadOnlyCollection<ITreeNode> ITreeNode.Children => ChildList;
        #endregion

        #region Implement ITreeNode_ReadOnlyList
        ITreeNode ITreeNode_ReadOnlyList.InternalGetChild(int index)
        {
            return ChildList.TryGet(index);
        }
        #endregion

        #region Implement ITreeNode_Index
        int ITreeNode_Index.Index => Index;
        #endregion

        #region Implement ITreeNode_StructData
        ITreeNode ITreeNode_StructData.Root => Root;
        int ITreeNode_StructData.Depth => Depth;
        int ITreeNode_StructData.Height => Height;
        int ITreeNode_StructData.SubTreeSize => SubTreeSize;
        #endregion

        #endregion

        public TSelf Parent { get; private set; }
        public ReadOnlyCollection<TSelf> ChildList { get; private set; }
        public int Index { get; private set; }
        public TSelf Root { get; private set; }
        public int Depth { get; private set; }
        public int Height { get; private set; }
        public int SubTreeSize { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();
            var self = (ITreeNode)SettingObject;
            // A related node that is not an ISettingObject, or whose setting is not a TSelf, maps
            // to null. ChildList can therefore contain null entries, and Parent is null when the
            // object has no parent.
            Parent = (self.GetParent() as ISettingObject)?.GetSetting(false) as TSelf;
            ChildList = self.EnumChildNodes()
                .Select(c => (c as ISettingObject)?.GetSetting(false) as TSelf)
                .ToReadOnly();
            // Every value is copied at init time. Later changes to the object tree are not seen
            // until OnInit runs again.
            Index = self.GetIndex();
            Root = (self.GetRoot() as ISettingObject)?.GetSetting(false) as TSelf;
            Depth = self.GetDepth();
            Height = self.GetHeight();
            SubTreeSize = self.GetSubTreeSize();
        }
    }

    public class BaseTreeNodeSetting<TSelf, TSettingObject> : BaseTreeNodeSetting<TSelf>
        where TSelf : BaseTreeNodeSetting<TSelf, TSettingObject>, new()
        where TSettingObject : BaseTreeNodeSettingObject<TSettingObject>, new()
    {
        /// <summary>
        /// Hides the base property with a cast to TSettingObject; an object of another type throws
        /// InvalidCastException.
        /// </summary>
        protected TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}
