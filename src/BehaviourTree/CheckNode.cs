namespace Utility.BehaviourTree
{
    /// <summary>
    /// 检测某项动作或条件是否能够达成的叶子节点
    /// </summary>
    public abstract class CheckNode : LeafNode
    {
        protected override Status OnUpdate()
        {
            // Update has already called OnPreUpdate on this tick.
            if (!Check(DataBoard))
                return Status.Failure;
            return Status.Success;
        }

        protected override bool OnPreUpdate() => true;

        protected abstract bool Check(DataBoard databoard);
    }
}
