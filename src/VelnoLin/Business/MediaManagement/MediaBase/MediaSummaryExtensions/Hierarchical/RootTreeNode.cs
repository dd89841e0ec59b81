/*
 * A tree node that has no parent and acts as its own root.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    internal sealed class RootTreeNode<T> : TreeNode<T>, IRootTreeNode<T>
    {
        public RootTreeNode(T mediaSummary) : base(null, mediaSummary)
        {
        }

        /// <summary>
        /// Returns itself because nothing lies above it.
        /// </summary>
        public override IRootTreeNode<T> Root => this;
    }
}
