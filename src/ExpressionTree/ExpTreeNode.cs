/*
 * Base for expression nodes. Execute runs OnExecute only while the owning tree is running. When a
 * logger is present, it first writes the node's type name and info, and everything logged inside
 * the node is indented by one level.
 */
using Utility.PoolSystem;
using Utility.TreeModel;

namespace Utility.ExpressionTree
{
    public abstract class ExpTreeNode : TreeNode_List<ExpTreeNode>
    {
        public ExpTree Tree { get; set; }



        public void Execute(ExpTreeContext context)
        {
            if (Tree.IsRunning)
            {
                if (context.Logger != null)
                {
                    string headerMsg = "[" + GetType().Name + "]" + GetNodeInfo();
                    context.Logger.AppendLine(headerMsg);
                    context.Logger.Indent(1);
                }
                OnExecute(context);
                context.Logger?.Dedent(1);
            }
        }
        protected abstract void OnExecute(ExpTreeContext context);
        public virtual void Init(object param)
        { }
        protected virtual string GetNodeInfo()
        {
            return "";
        }
    }
}
