/*
 * Serializable expression-tree setting object whose root node, when created, is given the RootNode
 * type.
 */
using System;
using Utility.TreeModel;

namespace Utility.ExpressionTree {
    [Serializable]
    public class ExpTreeSettingObject : BaseTreeSettingObject<ExpTreeSetting, ExpTreeNodeSettingObject> {
        protected override ExpTreeNodeSettingObject CreateRoot() {
            var root = base.CreateRoot();
            root.SetNodeType<RootNode>();
            return root;
        }
    }
}
