namespace Utility.GraphSystem
{
    /// <summary>
    /// 可以使用在寻路中的有向带权图,是实际上的图的根类.提供节点和边的操作
    /// </summary>
    public class SimplePathGraph<TNodeKey> : BasePathGraph<TNodeKey, PathGraphNode<TNodeKey>, PathGraphEdge<TNodeKey>>
    {

    }

    /// <summary>
    /// 寻路图中的节点
    /// </summary>
    public class PathGraphNode<TNodeKey> : BasePathGraphNode<TNodeKey, SimplePathGraph<TNodeKey>, PathGraphEdge<TNodeKey>>
    {

    }

    /// <summary>
    /// 寻路图中的边
    /// </summary>
    public class PathGraphEdge<TNodeKey> : BasePathGraphEdge<TNodeKey, SimplePathGraph<TNodeKey>, PathGraphNode<TNodeKey>>
    {

    }
}
