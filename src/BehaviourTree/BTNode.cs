/*
 * Base of every behaviour-tree node, holding its status, parent link, display name and message.
 * Update drives each tick through a fixed pipeline: it resets a finished node, runs OnPreUpdate,
 * calls OnStart only on a fresh start, stores OnUpdate's result, then checks it in OnPostUpdate.
 * The DataBoard is found by asking ParentNode recursively up to a node that owns one. Subclasses
 * override the hooks and call Error to fail hard.
 */
using System.Text;

namespace Utility.BehaviourTree
{
    public abstract class BTNode
    {
        public Status Status { get; protected set; } = Status.Inactive;
        public BTNode ParentNode { get; protected set; }
        public string Information { get; protected set; }

        private string _showname;
        /// <summary>
        /// Falls back to GetShowName when unset or set to empty and caches the result, so a
        /// WaitNode shows as Wait.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._showname))
                    _showname = this.GetShowName();
                return _showname;
            }
            set { _showname = value; }
        }
        /// <summary>
        /// Dotted path from the root down, e.g. BTRoot.Seq.Wait for a Wait under a Sequence under a
        /// BTRootNode.
        /// </summary>
        public string FullName
        {
            get
            {
                if (ParentNode == null)
                    return Name;
                return ParentNode.FullName + "." + Name;
            }
        }

        protected DataBoard _databoard;
        public DataBoard DataBoard
        {
            get
            {
                if (_databoard == null)
                {
                    if (ParentNode == null)
                    {
                        UnityEngine.Debug.LogError(FullName + ": Parent is null, thus cannot find Databoard");
                        return null;
                    }
                    // The parent's board is cached here, so later reads stop walking the chain. A
                    // null result is not cached and is looked up again on the next read.
                    _databoard = ParentNode.DataBoard;
                    if (_databoard == null)
                    {
                        UnityEngine.Debug.LogError(FullName + ": Cannot find DataBoard");
                    }
                }
                return _databoard;
            }
            protected set { _databoard = value; }
        }

        public bool IsInactive => Status == Status.Inactive;
        public bool IsRunning => Status == Status.Running;
        public bool IsDone => Status == Status.Success || Status == Status.Failure;
        public bool IsError => Status == Status.Error;

        /// <summary>
        /// 完成一帧运行，如果节点结束(成功或失败)，则自动Reset
        /// <para>注意，无论子节点是做什么的，经过一帧，节点就返回了状态, 此时就可以检查子节点的对应数据</para>
        /// </summary>
        public Status Update()
        {
            // A node that finished last frame, or ended in Error, starts over fresh, so its result
            // is seen by the caller for exactly one tick.
            if (IsDone || IsError) Reset();

            // A failing OnPreUpdate returns Error at once. Status itself becomes Error only if the
            // hook called Error, as each override here does before returning false.
            if (!OnPreUpdate()) return Status.Error;
            // OnStart runs on a fresh start but not when resuming a Running node. This is where
            // timers fix their deadline and random nodes shuffle.
            if (!IsRunning)
            {
                if (!OnStart())
                {
                    Status = Status.Failure;
                    return Status;
                }
            }

            Status = OnUpdate();

            if (!OnPostUpdate()) return Status.Error;

            return Status;
        }

        public void Reset()
        {
            // Nodes that never ran are skipped, so a parent resetting all children leaves
            // untouched subtrees alone.
            if (!IsInactive)
                OnReset();
        }

        public virtual StringBuilder BuildString(StringBuilder builder = null, int depth = 0)
        {
            if (builder == null)
                builder = new StringBuilder();
            string str = this.Name + ": " + Status.ToString();
            // Indents four spaces per depth level, so depth 2 gives eight spaces before "Name:
            // Status".
            for (int i = 0; i < depth; i++)
                builder.Append("    ");
            builder.Append(str);
            builder.Append("\n");
            return builder;
        }


        //每次运行前调用, 为true则执行, 可以在此添加自定义的状态检测，如检测条件达标
        protected virtual bool OnStart() => true;
        //状态控制
        protected virtual bool OnPreUpdate() => true;
        protected abstract Status OnUpdate();
        //状态检查
        protected virtual bool OnPostUpdate()
        {
            // A node whose OnUpdate returned Inactive is turned into an Error here.
            if (IsInactive)
            {
                Error("Node is Inactive after run");
                return false;
            }
            return true;
        }
        protected virtual void OnReset()
        {
            Status = Status.Inactive;
            Information = null;
        }

        protected void Error(string msg)
        {
            Status = Status.Error;
            Information = msg;
        }

        //显示当前节点信息
        protected virtual void SetMessage(string msg)
        {
            Information = msg;
        }

        /// <summary>
        /// Only links the parent; the Add methods of composites and decorators keep their own child
        /// storage.
        /// </summary>
        protected void _AddChild(BTNode child)
        {
            child.ParentNode = this;
        }

        /// <summary>
        /// 对节点生成显示名
        /// </summary>
        protected virtual string GetShowName()
        {
            string str = this.GetType().Name;
            // Strips a trailing Node, so SelectorNode becomes Selector; other type names are used
            // unchanged.
            if (str.EndsWith("Node"))
            {
                //-4是Node，前面节点名
                return str.Remove(str.Length - 4, 4);
            }
            return str;
        }
    }
}
