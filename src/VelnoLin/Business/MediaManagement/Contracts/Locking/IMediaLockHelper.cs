/*
 * Contract for taking locks on media given as one model, several models, one summary tree node or
 * several tree nodes. Each overload has an optional lockSafe flag that defaults to false and
 * returns a disposable lease. Only the single-model overload returns a plain lease; the others
 * return an aggregated lease.
 */
using System;
using System.Collections.Generic;

using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.Contracts.Locking
{
    public interface IMediaLockHelper : IDisposable
    {
        IMediaLockHelperLease TryLockMedia(IMediaBaseModel media, bool lockSafe = false);

        IAggregatedMediaLockHelperLease TryLockMedia(IEnumerable<IMediaBaseModel> media, bool lockSafe = false);

        IAggregatedMediaLockHelperLease TryLockMedia(ITreeNode<IMediaSummary> treeNode, bool lockSafe = false);

        IAggregatedMediaLockHelperLease TryLockMedia(IEnumerable<ITreeNode<IMediaSummary>> treeNodes, bool lockSafe = false);
    }
}
