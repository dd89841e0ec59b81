/*
 * Picks the node kind from the parent argument: a null parent yields a RootTreeNode, and any other
 * parent yields a plain TreeNode linked to it. Both are returned as TreeNode<T>.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    internal static class TreeNodeFactory
    {
        public static TreeNode<T> CreateNode<T>(ITreeNode<T> parent, T mediaSummary)
        {
            if (parent != null)
            {
                return new TreeNode<T>(parent, mediaSummary);
            }
            else
            {
                return new RootTreeNode<T>(mediaSummary);
            }
        }
    }
}
