/*
 * Runtime node setting that copies the node type and parameter object from its serialized setting
 * object during init.
 */
using System;
using Utility.TreeModel;
using Utility;

namespace Utility.ExpressionTree {
    public class ExpTreeNodeSetting : BaseTreeNodeSetting<ExpTreeNodeSetting, ExpTreeNodeSettingObject> {
        public Type NodeType { get; private set; }
        public object ParamObj { get; private set; }

        protected override void OnInit() {
            base.OnInit();
            NodeType = SettingObject.NodeType;
            // Reading ParamObj here parses the stored JSON if it is not parsed yet.
            ParamObj = SettingObject.ParamObj;
        }
    }
}
