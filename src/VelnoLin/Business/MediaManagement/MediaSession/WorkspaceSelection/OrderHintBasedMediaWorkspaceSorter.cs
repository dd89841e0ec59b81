/*
 * Orders candidate workspaces by a rank computed from the media being placed. Each logical
 * workspace type can be registered with a function that takes the media and returns an int, and
 * lower numbers sort first. An unregistered type ranks int.MaxValue and so comes after every
 * registered one, and OrderBy's stable sort keeps such ties in their input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    public class OrderHintBasedMediaWorkspaceSorter : IOrderHintBasedMediaWorkspaceSorter, IMediaWorkspaceSorter, IOrderHintBasedMediaWorkspaceSorterRegistrar
    {
        private readonly Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>> _orderedWorkspaceTypes;

        public void RegisterWorkspaceType(string logicalTypeName, Func<IEnumerable<IMediaSummaryContainer>, int> provider)
        {
            // Dictionary.Add throws ArgumentException for a name that is already present, so each
            // type can be registered once.
            _orderedWorkspaceTypes.Add(logicalTypeName, provider);
        }

        public IEnumerable<T> Sort<T>(IEnumerable<T> input, IEnumerable<IMediaSummaryContainer> media) where T : class, IMediaWorkspaceBase
        {
            return input.OrderBy(mediaWorkspaceObject =>
            {
                Func<IEnumerable<IMediaSummaryContainer>, int> provider;
                // For example, if A is registered as returning 2, B as returning 1 and C is
                // unregistered, the order is B, A, C. Providers run only when the result is
                // enumerated, once per workspace.
                return _orderedWorkspaceTypes.TryGetValue(mediaWorkspaceObject.LogicalTypeName, out provider) ? provider(media) : int.MaxValue;
            });
        }
        public OrderHintBasedMediaWorkspaceSorter()
        {
            _orderedWorkspaceTypes = new Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>>();
        }
    }
}
