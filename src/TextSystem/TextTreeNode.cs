/*
 * Renders a tree of nodes into text through a TextBuilder. BuildText walks the tree depth-first: a
 * node writes its start, indents if it has children, builds each child in order, dedents, and then
 * writes its end. SimpleTextTreeNode fills its start and end from its own Header and Footer
 * builders as indented blocks. GetText on a tree or a node spawns a pooled builder for one render
 * and returns the text.
 */
using UnityEngine;
using Utility.PoolSystem;
using Utility.TreeModel;

namespace Utility.TextSystem
{
    public class TextTree : BaseTree_List<TextTreeNode>
    {
        public override string ToString()
        {
            return Root.ToString();
        }
        public void BuildText(TextBuilder builder)
        {
            Root.BuildText(builder);
        }
        public string GetText()
        {
            // ToString runs inside the using block, so the text is captured before the builder is
            // disposed.
            using (var builder = TextBuilder.Spawn())
            {
                BuildText(builder);
                return builder.ToString();
            }
        }
    }
    public class TextTreeNode : TreeNode_List<TextTreeNode>
    {
        /// <summary>
        /// An override must leave the level as it found it once the matching OnContentEnd runs,
        /// because siblings are built right after and expect the same level.
        /// </summary>
        public virtual void OnContentStart(TextBuilder builder, bool hasContent)
        {
            if (hasContent)
            {
                builder.Indent(1);
            }
        }
        public virtual void OnContentEnd(TextBuilder builder, bool hasContent)
        {
            if (hasContent)
            {
                builder.Dedent(1);
            }
        }

        protected virtual void OnStart(TextBuilder builder) { }
        protected virtual void OnEnd(TextBuilder builder) { }

        public void BuildText(TextBuilder builder)
        {
            OnStart(builder);

            // Only a node with children adds a level, so a leaf writes its start and end at its
            // own level.
            var hasContent = ChildCount != 0;
            OnContentStart(builder, hasContent);

            foreach (TextTreeNode child in childList)
            {
                child?.BuildText(builder);
            }

            OnContentEnd(builder, hasContent);

            OnEnd(builder);
        }
        public string GetText()
        {
            using (var builder = TextBuilder.Spawn())
            {
                BuildText(builder);
                return builder.ToString();
            }
        }

        /// <summary>
        /// Spawns from SimplePools and defaults to a plain TextTreeNode. A type that does not
        /// derive from TextTreeNode fails the cast. The new node is not attached to this node.
        /// </summary>
        public TextTreeNode SpawnNode(System.Type nodeType = null)
        {
            return (TextTreeNode)SimplePools.Spawn(nodeType ?? typeof(TextTreeNode));
        }
    }

    public class SimpleTextTreeNode : TextTreeNode
    {
        /// <summary>
        /// Each node owns its own Header and Footer builders. An empty one writes nothing, and text
        /// in one passes through AppendBlock so every line gets the current indent.
        /// </summary>
        public TextBuilder Header { get; } = new TextBuilder();
        public TextBuilder Footer { get; } = new TextBuilder();

        protected override void OnStart(TextBuilder builder)
        {
            if (Header.Length>0)
            {
                builder.AppendBlock(Header.ToString());
            }
        }
        protected override void OnEnd(TextBuilder builder)
        {
            if (Footer.Length > 0)
            {
                builder.AppendBlock(Footer.ToString());
            }
        }

        /// <summary>
        /// Both builders are cleared so a reused node starts with no header and no footer.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Header.Clear();
            Footer.Clear();
        }
    }
}
