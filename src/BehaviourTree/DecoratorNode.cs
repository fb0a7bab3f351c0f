/*
 * Base for nodes that wrap a single child. Add links and stores the child, and a missing child is
 * an Error. A child error becomes this node's error after each tick. Resets and tree printing pass
 * down to the child.
 */
using System.Text;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 包装节点->只含有一个孩子节点
    /// <para>Act, Check</para>
    /// </summary>
    public abstract class DecoratorNode : BTNode
    {
        public BTNode ChildNode { get; protected set; }

        public BTNode Add(BTNode child)
        {
            _AddChild(child);
            // A second Add replaces the earlier child.
            ChildNode = child;
            return this;
        }

        /// <summary>
        /// 父节点的初始化
        /// </summary>
        protected override bool OnPreUpdate()
        {
            if (ChildNode == null)
            {
                Error("DecoratorNode must have a child");
                return false;
            }
            return true;
        }
        protected override bool OnPostUpdate()
        {
            // Checked before the base Inactive test, so an errored child is reported as "Child
            // node error".
            if (ChildNode.IsError)
            {
                Error("Child node error");
                return false;
            }
            if (!base.OnPostUpdate()) return false;
            return true;
        }
        protected override void OnReset()
        {
            base.OnReset();
            ChildNode.Reset();
        }

        public override StringBuilder BuildString(StringBuilder stringbuilder = null, int depth = 0)
        {
            stringbuilder = base.BuildString(stringbuilder, depth);
            ChildNode.BuildString(stringbuilder, depth + 1);
            return stringbuilder;
        }
    }
}
