namespace Utility.TreeModel
{
    public interface ITree
    {
        /// <summary>
        /// Root may be the only entry point; the tree exposes nothing else.
        /// </summary>
        ITreeNode Root { get; }
    }

}
