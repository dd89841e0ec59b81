namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    /// <summary>
    /// The top node of a media summary tree: it has no parent and is its own root.
    /// </summary>
    public interface IRootTreeNode<out T> : ITreeNode<T>
    {
    }
}
