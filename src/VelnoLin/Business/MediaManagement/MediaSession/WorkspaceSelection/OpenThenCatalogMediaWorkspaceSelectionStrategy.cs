/*
 * Combines the open and catalog strategies. It first asks the open strategy for a workspace from
 * the current session and falls back to the catalog strategy only when that returns null. A
 * suitable open workspace therefore always takes precedence over a catalog one.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    public class OpenThenCatalogMediaWorkspaceSelectionStrategy : IOpenThenCatalogMediaWorkspaceSelectionStrategy
    {
        private readonly IOpenMediaWorkspaceSelectionStrategy _openStrategy;
        private readonly ICatalogMediaWorkspaceSelectionStrategy _catalogStrategy;

        public OpenThenCatalogMediaWorkspaceSelectionStrategy(IOpenMediaWorkspaceSelectionStrategy openStrategy, ICatalogMediaWorkspaceSelectionStrategy catalogStrategy)
        {
            _openStrategy = openStrategy;
            _catalogStrategy = catalogStrategy;
        }

        public IMediaWorkspaceBase SelectWorkspace(IEnumerable<IMediaSummaryContainer> media)
        {
            // Both strategies receive the same materialized list, so a lazy or one-shot input is
            // enumerated only once.
            IList<IMediaSummaryContainer> mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            var openWorkspace = _openStrategy.SelectWorkspace(mediaList);
            if (openWorkspace == null)
            {
                // Whatever the catalog strategy returns, including null, is passed straight back
                // to the caller.
                return _catalogStrategy.SelectWorkspace(mediaList);
            }

            return openWorkspace;
        }
    }
}
