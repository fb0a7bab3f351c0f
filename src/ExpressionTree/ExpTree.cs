/*
 * Builds a pooled tree of expression nodes from a setting and runs it from the root. SpawnTree
 * takes a pooled tree, and SpawnNode then spawns each node by its setting's type, links it to the
 * tree, initialises it with its parameter and attaches its children depth-first. Execute sets
 * IsRunning before running the root. Stop clears it, and each node checks it before running.
 */
using Utility.PoolSystem;
using Utility.TextSystem;
using Utility.TreeModel;

namespace Utility.ExpressionTree
{
    public class ExpTree : BaseTree_List<ExpTreeNode>
    {
        public string Name { get; set; }
        public bool IsRunning { get; protected set; }



        public static TExpTree SpawnTree<TExpTree>(ExpTreeSetting treeSetting)
            where TExpTree : ExpTree
        {
            var tree = SimplePools.Spawn<TExpTree>();
            // The tree takes its setting's name, which Execute logs first.
            tree.Name = treeSetting.Key;
            tree.Root = SpawnNode(tree, treeSetting.Root);
            return tree;
        }
        /// <summary>
        /// A null setting yields null, so a tree whose setting has no root keeps a null Root, and
        /// Execute then only logs the name.
        /// </summary>
        public static ExpTreeNode SpawnNode(ExpTree tree, ExpTreeNodeSetting nodeSetting)
        {
            if (nodeSetting == null)
                return null;
            var node = (ExpTreeNode)SimplePools.Spawn(nodeSetting.NodeType);
            // Tree is set before Init, so a node's Init can already reach its tree.
            node.Tree = tree;
            node.Init(nodeSetting.ParamObj);
            foreach (var childSetting in nodeSetting.ChildList)
            {
                var child = SpawnNode(tree, childSetting);
                node.AddChild(child);
            }
            return node;
        }
        public virtual void Stop()
        { 
            IsRunning = false;
        }
        public virtual void Execute(ExpTreeContext context)
        {
            context.Logger?.AppendLine(Name);
            IsRunning = true;
            Root?.Execute(context);
        }

        protected override ExpTreeNode CreateRoot()
        {
            // 基准方法不使用的method
            return null;
        }
    }
}
