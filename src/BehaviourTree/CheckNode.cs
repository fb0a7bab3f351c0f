namespace Utility.BehaviourTree
{
    /// <summary>
    /// 检测某项动作或条件是否能够达成的叶子节点
    /// </summary>
    public abstract class CheckNode : LeafNode
    {
        protected override Status OnUpdate()
        {
            // This calls the virtual OnPreUpdate a second time on the same tick, after Update
            // already called it.
            if (OnPreUpdate())
            {
                if (!Check(DataBoard))
                    return Status.Failure;
                return Status.Success;
            }
            return Status.Error;
        }

        protected override bool OnPreUpdate() => true;

        protected abstract bool Check(DataBoard databoard);
    }
}
