namespace Utility.BehaviourTree
{
    /// <summary>
    /// 叶子节点，包含基础节点
    /// </summary>
    public abstract class LeafNode : BTNode { }
}
