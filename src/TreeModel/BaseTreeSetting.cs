/*
 * Setting-side view of a whole tree: at init it takes the root node from the tree setting object
 * and stores that node's setting as Root. The two-parameter class narrows SettingObject to the
 * concrete tree object type.
 */
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    public abstract class BaseTreeSetting<TNode>
        : Setting,
        ITree_List<TNode>,
        ITreeSetting
        where TNode : BaseTreeNodeSetting<TNode>, new()
    {
        #region Implement Interface

        #region Implement ITree
        ITreeNode ITree.Root => Root;
        #endregion

        #endregion

        public TNode Root { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();
            // SettingObject must be an ITreeSettingObject whose root is an ISettingObject with a
            // TNode setting, or a cast throws. Reading Root on BaseTreeSettingObject creates the
            // root if it is missing.
            Root = (TNode)((ISettingObject)((ITreeSettingObject)SettingObject).Root).GetSetting(false);
        }
    }

    public class BaseTreeSetting<TSettingObject, TNode> : BaseTreeSetting<TNode>
        where TSettingObject : ITreeSettingObject
        where TNode : BaseTreeNodeSetting<TNode>, new()
    {
        protected TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}
