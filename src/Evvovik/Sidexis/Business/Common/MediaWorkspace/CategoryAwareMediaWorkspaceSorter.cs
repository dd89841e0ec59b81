/*
 * Keeps a media session manager and an order-hint based sorter, both supplied through the
 * constructor, in a class that serves as both a category-aware and a general media workspace
 * sorter.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
  public class CategoryAwareMediaWorkspaceSorter : ICategoryAwareMediaWorkspaceSorter, IMediaWorkspaceSorter
  {
    private readonly IMediaSessionManager _sessionManager;
    private readonly IOrderHintBasedMediaWorkspaceSorter _orderHintSorter;

    /// <summary>
    /// Both arguments are stored as given, with no null checks.
    /// </summary>
    public CategoryAwareMediaWorkspaceSorter(IMediaSessionManager sessionManager, IOrderHintBasedMediaWorkspaceSorter orderHintSorter)
    {
      _sessionManager = sessionManager;
      _orderHintSorter = orderHintSorter;
    }
  }
}
