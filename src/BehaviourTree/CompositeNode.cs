/*
 * Base for nodes with an ordered list of children, where list order is the order sequences and
 * selectors try them. Add sets each child's parent and hands the children to the list. The node
 * errors when it has no children and turns any child error into its own after each tick. It resets
 * every child when it resets itself.
 */
using Utility;
using System.Collections.Generic;
using System.Text;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 拥有多个孩子节点
    /// <para>Sequence和Select</para>
    /// </summary>
    public abstract class CompositeNode : BTNode
    {
        protected List<BTNode> childNodes = new List<BTNode>();
        public IEnumerable<BTNode> ChildNodes => childNodes;

        public virtual BTNode Add(params BTNode[] nodes)
        {
            for (int i = 0; i < nodes.Length; i++)
                _AddChild(nodes[i]);
            childNodes.AddRangeOrNull(nodes);
            return this;
        }

        /// <summary>
        /// 父节点的更新操作
        /// </summary>
        protected override bool OnPreUpdate()
        {
            if (childNodes.Count == 0)
            {
                Error("CompositeNode must have at least one child");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查子节点是否出错
        /// </summary>
        protected override bool OnPostUpdate()
        {
            // Scans every child, not only those run this tick, so an errored child anywhere fails
            // the parent.
            foreach (var child in childNodes)
            {
                if (child.IsError)
                {
                    Error("Child node error");
                    return false;
                }
            }
            if (!base.OnPostUpdate()) return false;
            return true;
        }

        protected override void OnReset()
        {
            // Clears its own status first; children that never ran skip their OnReset.
            base.OnReset();
            foreach (BTNode node in childNodes)
            {
                node.Reset();
            }
        }

        public override StringBuilder BuildString(StringBuilder stringbuilder = null, int depth = 0)
        {
            stringbuilder = base.BuildString(stringbuilder, depth);
            // Children are written one indent deeper, giving a nested outline of the tree.
            int childDepth = depth + 1;
            foreach (BTNode node in childNodes)
            {
                node.BuildString(stringbuilder, childDepth);
            }
            return stringbuilder;
        }
    }
}
