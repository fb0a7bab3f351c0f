/*
 * Disposable helpers that change a TextBuilder for the length of a using block and undo the change
 * on Dispose. Each factory constructs its scope and calls Start, which runs OnStart, while Dispose
 * runs OnEnd. IndentScope raises the indent level and then restores the level it saw at
 * construction. CurlyBraceScope also writes an opening brace line before indenting and a closing
 * brace line after the level is restored.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.TextSystem
{
    public abstract class TextScope : System.IDisposable
    {
        protected TextBuilder builder;

        protected TextScope(TextBuilder builder)
        {
            this.builder = builder;
        }
        protected abstract void OnStart();
        protected abstract void OnEnd();

        protected TextScope Start()
        {
            OnStart();
            return this;
        }
        protected void End()
        {
            OnEnd();
        }

        void System.IDisposable.Dispose()
        {
            End();
        }
    }

    public class IndentScope : TextScope
    {
        public static IndentScope New(TextBuilder builder, int indent = 1)
        {
            var scope = new IndentScope(builder, indent);
            scope.Start();
            return scope;
        }
        private readonly int m_indent;
        /// <summary>
        /// The level is captured before OnStart raises it. End restores exactly this value, even if
        /// code inside the scope changed the level, rather than subtracting m_indent.
        /// </summary>
        private readonly int m_indentRecord;
        protected IndentScope(TextBuilder builder, int indent = 1) : base(builder)
        {
            m_indent = indent;
            m_indentRecord = builder.IndentLevel;
        }

        protected override void OnStart()
        {
            builder.IndentLevel += m_indent;
        }
        protected override void OnEnd()
        {
            builder.IndentLevel = m_indentRecord;
        }
    }

    public class CurlyBraceScope : IndentScope
    {
        public new static CurlyBraceScope New(TextBuilder builder)
        {
            var scope = new CurlyBraceScope(builder);
            scope.Start();
            return scope;
        }
        protected CurlyBraceScope(TextBuilder builder) : base(builder, 1)
        {
        }

        /// <summary>
        /// The opening brace is written before indenting and the closing one after restoring, so
        /// both sit at the outer level. Example: at level 0, "{" and "}" get no prefix and the
        /// lines between them get one indenter.
        /// </summary>
        protected override void OnStart()
        {
            builder.AppendLine("{");
            base.OnStart();
        }
        protected override void OnEnd()
        {
            base.OnEnd();
            builder.AppendLine("}");
        }
    }
}
