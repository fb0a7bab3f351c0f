/*
 * Marks node classes with metadata for an editor: a key, a display name, an optional parameter
 * type, and hide and order settings. The two subclasses only prefix the display name with a
 * category path, so their names group under those categories.
 */
using System;

namespace Utility.ExpressionTree
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExpTreeNodeAttribute : Attribute
    {
        public string key;
        public string showname;
        public Type paramType;
        public bool hide;
        public int order;



        /// <summary>
        /// paramType defaults to null. hide and order stay false and 0 unless they are set as named
        /// arguments where the attribute is applied.
        /// </summary>
        public ExpTreeNodeAttribute(string key, string showname, Type paramType=null)
        {
            this.key = key;
            this.showname = showname;
            this.paramType = paramType;
        }
    }
    // 方便编辑器创建节点用样式
    public class ExpTreeNode_ActionAttribute : ExpTreeNodeAttribute
    {
        //"行为/播放动画"
        public ExpTreeNode_ActionAttribute(string key, string showname, Type paramType=null)
            : base(key, "行为/"+showname, paramType)
        {
        }
    }
    public class ExpTreeNode_ControlAttribute : ExpTreeNodeAttribute
    {
        //"控制/顺序"
        public ExpTreeNode_ControlAttribute(string key, string showname, Type paramType=null)
            : base(key, "控制/"+showname, paramType)
        {
        }
    }
}
