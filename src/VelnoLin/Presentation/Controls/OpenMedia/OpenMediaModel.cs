/*
 * Builds the list of workspaces the currently selected media could be opened in, and marks one of
 * them as preferred. The list is rebuilt when the adapter reports a selection change and grows
 * when the workspace manager announces a new prototype, but both paths add entries only while a
 * current media session can be obtained. Each candidate is sorted, given a suitability check
 * against the selected media summaries, and paired with its registered UI description. Candidates
 * with no registered description are dropped. Opening a chosen workspace is handed back to the
 * adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Controls.OpenMedia;

/// <summary>
/// The workspace list is changed in place, so the SuitableNewWorkspaces change notification is what
/// tells listeners to read it again.
/// </summary>
public class OpenMediaModel : NotifyPropertyChangedBase, IOpenMediaModel
{
    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
    private readonly IMediaWorkspaceSorter _workspaceSorter;
    private readonly IMediaWorkspaceSelectionStrategy _defaultSelectionStrategy;
    private readonly IOpenMediaModelAdapter _openMediaModelAdapter;
    private readonly IUiResourceRegistrar _uiResourceRegistrar;
    private readonly ILogger _logger;
    private readonly List<ISuitableWorkspaceInfo> _suitableNewWorkspaces;
    private readonly List<ISuitableWorkspaceInfo> _suitableOpenWorkspaces;

    public OpenMediaModel(
        IOpenMediaModelAdapter openMediaModelAdapter,
        IMediaSessionManager mediaSessionManager,
        IMediaWorkspaceManager mediaWorkspaceManager,
        IMediaWorkspaceSorter workspaceSorter,
        IMediaWorkspaceSelectionStrategy defaultSelectionStrategy,
        IUiResourceRegistrar uiResourceRegistrar,
        ILoggerService loggerService)
    {
        _mediaSessionManager = mediaSessionManager;
        _mediaWorkspaceManager = mediaWorkspaceManager;
        _workspaceSorter = workspaceSorter;
        _defaultSelectionStrategy = defaultSelectionStrategy;
        _openMediaModelAdapter = openMediaModelAdapter;
        _uiResourceRegistrar = uiResourceRegistrar;
        _logger = loggerService.GetLogger(GetType());

        _suitableNewWorkspaces = new List<ISuitableWorkspaceInfo>();
        _suitableOpenWorkspaces = new List<ISuitableWorkspaceInfo>();

        openMediaModelAdapter.SelectedMediaModelsChanged += Refresh;

        _mediaWorkspaceManager.WorkspacePrototypeAdded +=
            new WeakEventHandler<WorkspacePrototypeAddedEventArgs>(_mediaWorkspaceManager_WorkspacePrototypeAdded);

        // Refresh runs last because it reads the lists, the adapter and the managers, which must
        // all be set by then.
        Refresh();
    }


    private void _mediaWorkspaceManager_WorkspacePrototypeAdded(object? sender,
        WorkspacePrototypeAddedEventArgs args)
    {
        // The new prototype is only evaluated when a session is available, but the change
        // notification below is raised either way.
        if (_mediaSessionManager.GetOrCreateCurrentMediaSession() != null)
        {
            var selectedMediaSummaries = new List<IMediaWorkspacePrototype>();
            selectedMediaSummaries.Add(args.WorkspacePrototype);
            AddWorkspaces(selectedMediaSummaries);
            
        }
        RaisePropertyChanged(nameof(SuitableNewWorkspaces));
    }

    private void AddWorkspaces(IEnumerable<IMediaWorkspacePrototype> prototypes)
    {
        var mediaList = _openMediaModelAdapter.SelectedMediaModels.Select(selectedMediaModel => selectedMediaModel.MediaSummary)
            .ToList();
        
        // Skips prototypes whose logical type name is already listed, so a prototype announced
        // again gets no second entry. The sorter's output is turned into a list before anything is
        // added, so this check uses the list as it was before this call.
        prototypes = prototypes.Where(pt => !_suitableNewWorkspaces.Any(nws => nws.TargetWorkspace.LogicalTypeName == pt.LogicalTypeName));

        // A null UI description lookup removes the entry, so a workspace without registered
        // category resources is never listed, even if it is suitable.
        EvaluateMediaWorkspaces(prototypes, mediaList)
            .Select(mediaWorkspaceSearchResult => new SearchResultUiDescriptionSetPair
            {
                SearchResult = mediaWorkspaceSearchResult,
                UiDescriptionSet = _uiResourceRegistrar.GetUiDescriptionSet<WorkspaceCategoryInfo>(mediaWorkspaceSearchResult.Workspace.LogicalTypeName)
            })
            .Where(searchResultUiDescriptionSetPair => searchResultUiDescriptionSetPair.UiDescriptionSet != null)
            .Select(searchResultUiDescriptionSetPair => new SuitableWorkspaceInfo(searchResultUiDescriptionSetPair.SearchResult.Workspace,
                searchResultUiDescriptionSetPair.UiDescriptionSet,
                searchResultUiDescriptionSetPair.SearchResult.IsSuitable, searchResultUiDescriptionSetPair.SearchResult.IsPrefered))
            .ForEach(_suitableNewWorkspaces.Add);
    }

    public IEnumerable<ISuitableWorkspaceInfo> SuitableNewWorkspaces => _suitableNewWorkspaces;

    public IEnumerable<ISuitableWorkspaceInfo> SuitableOpenWorkspaces => _suitableOpenWorkspaces;

    /// <summary>
    /// The workspace is passed on unchecked; this method does not look at suitability or
    /// preference.
    /// </summary>
    public void Open(IWorkspaceInfo workspace)
    {
        _openMediaModelAdapter.OpenSelectedMediaInWorkspace(workspace);
    }

    #region private Helpers

    private void Refresh()
    {
        // Clearing first makes a selection change replace the whole list. With no session the list
        // stays empty and is still announced as changed.
        _suitableNewWorkspaces.Clear();

        if (_mediaSessionManager.GetOrCreateCurrentMediaSession() != null)
        {
            AddWorkspaces(_mediaWorkspaceManager.MediaWorkspaceCatalog);
        }

        RaisePropertyChanged(nameof(SuitableNewWorkspaces));
    }

    private IEnumerable<MediaWorkspaceSearchResult> EvaluateMediaWorkspaces(
        IEnumerable<IMediaWorkspaceBase> workspaces,
        IEnumerable<IMediaSummaryContainer> media)
    {

        // The media is copied to an array once, so every suitability check and the selection
        // strategy see the same selection. Sorting gets an empty media sequence, so the order
        // passed to the sorter never depends on the selection.
        var mediaList = media.ToArray();
        // Worked out once for all workspaces by scanning every summary inside each selected
        // container.
        var contains3rdParty = mediaList.Any(mediaSummaryContainer =>
            mediaSummaryContainer.GetContainingSummaries()
                .Any(x => x.MediaDescriptor.LogicalName.Contains("3rdParty")));

        // evaluate
        var results = _workspaceSorter.Sort(workspaces, Enumerable.Empty<IMediaSummaryContainer>()).ToList()
            .Select(mediaWorkspaceBase => new MediaWorkspaceSearchResult(mediaWorkspaceBase, 
                () =>
            {
                // The suitability rule is handed to each result as a delegate. Any exception from
                // CanAdd is logged and counts as unsuitable, so one failing workspace still leaves
                // the others listed.
                try
                {
                    // Any selected summary whose descriptor logical name contains "3rdParty" makes
                    // every workspace outside the "Evvovik" category unsuitable, whatever CanAdd
                    // would say.
                    if (contains3rdParty && mediaWorkspaceBase.LogicalCategoryName != "Evvovik")
                    {
                        return false;
                    }

                    // With nothing selected, every workspace is unsuitable and CanAdd is not
                    // called.
                    if (!mediaList.Any())
                    {
                        return false;
                    }

                    return mediaWorkspaceBase.CanAdd(mediaList);
                }
                catch (Exception exception)
                {
                    _logger.Warn("Exception during CanAdd Query, returning false as default.", exception);
                    return false;
                }
            }))
            
            .ToList();

        // set default prefered
        var defaultWorkspace = _defaultSelectionStrategy.SelectWorkspace(mediaList);
        var isArpReportViewerAddedAsDefault = false;

        // Only the first result that matches the strategy's choice is marked. For example, if the
        // strategy picks the workspace sorted third, that entry becomes preferred and the fallback
        // below is skipped.
        foreach (var mediaWorkspaceSearchResult in results)
        {
            if (mediaWorkspaceSearchResult.Workspace == defaultWorkspace)
            {
                mediaWorkspaceSearchResult.IsPrefered = true;
                isArpReportViewerAddedAsDefault = true;
                break;
            }

        }

        // On the Refresh path the list was just cleared, so only the strategy match decides here.
        // On the prototype-added path, an entry already marked preferred from an earlier call
        // stops the fallback.
        if (!isArpReportViewerAddedAsDefault && !_suitableNewWorkspaces.Any(workspace => workspace.IsPrefered))
        {
            // Fallback when the selection strategy's workspace is not among the results and no
            // listed workspace is preferred yet: the first workspace in sorted order whose
            // suitability check passes becomes preferred. If none passes, nothing is preferred.
            results.SkipWhile(mediaWorkspaceSearchResult => !mediaWorkspaceSearchResult.IsSuitable()).Take(1)
                .ForEach(mediaWorkspaceSearchResult => mediaWorkspaceSearchResult.IsPrefered = true);
        }

        // The returned results keep the preference flags set here, and the caller copies them into
        // the listed entries.
        return results;
    }
    #endregion
}
