/*
 * Read-only tree node contract: each node exposes its root, its parent, its children and the
 * summary value it carries, with T covariant.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    public interface ITreeNode<out T>
    {
        IRootTreeNode<T> Root { get; }

        ITreeNode<T> Parent { get; }

        IEnumerable<ITreeNode<T>> Children { get; }

        T MediaSummary { get; }
    }
}
