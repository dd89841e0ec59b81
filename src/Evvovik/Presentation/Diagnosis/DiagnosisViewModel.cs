/*
 * Manages the list of findings for the media item in IDiagnosisModel. Each time the model's media
 * changes, the list is rebuilt from the finding store on the UI dispatcher, and a blank finding is
 * appended and selected for input. Edits are saved when the selection moves, when the anatomic
 * region changes, or when the view commits. A successful save sends a notification with the media
 * and patient IDs. Findings carry the viewer's focus state, which can be captured from and
 * restored to the current media workspace. Deleting is allowed only for saved findings whose
 * responsible doctor is the selected doctor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Diagnosis.Contracts;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.Presentation.Diagnosis;

/// <summary>
/// Implements the <see cref="IDiagnosisViewModel"/> for the <see cref="DiagnosisView"/>.
/// </summary>
[UsedImplicitly]
public class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
{
    private readonly IUIDispatcherContext _uiDispatcher;
    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly ISiteManager _siteManager;
    private readonly INotificationClient _notificationClient;
    private readonly ILogger _logger;
    private readonly IFindingManager _findingManager;
    /// <summary>
    /// Findings of the current media in store order, normally followed by one transient blank entry
    /// for new input.
    /// </summary>
    private readonly ObservableCollection<FindingViewModel> _items = new ObservableCollection<FindingViewModel>();
    private readonly Func<IFindingModel> _findingFactory;
    private readonly List<IUserModel> _doctorModelList;
    /// <summary>
    /// Assigned through Model, which subscribes to media changes and loads the first list.
    /// </summary>
    private IDiagnosisModel _model;

    private FindingViewModel _selectedItem;
    private IUserModel _selectedDoctor;

    /// <summary/>
    public DiagnosisViewModel(IUIDispatcherContext uiDispatcher, IMediaSessionManager mediaSessionManager, ISiteManager siteManager, IUserManager userManager, ILoggerService loggerService, INotificationClient notificationClient, IFindingManager findingManager, Func<IFindingModel> findingFactory)
    {
        _uiDispatcher = uiDispatcher;
        _mediaSessionManager = mediaSessionManager;
        _siteManager = siteManager;
        _notificationClient = notificationClient;
        _findingManager = findingManager;
        _findingFactory = findingFactory;
        _logger = loggerService.GetLogger(GetType());

        TextSnippets = new TextSnippetPanelViewModel(this);
        OrderInformationPanelViewModel = new OrderInformationPanelViewModel();

        DeleteFindingCommand = new FenterixUICommand<FindingViewModel>(DoDeleteFinding, CanDeleteFinding);
        AddFindingCommand = new FenterixUICommand(DoAddFinding, CanAddFinding);
        RestoreViewStateCommand = new FenterixUICommand<FindingViewModel>(o =>
        {
            SelectedItem = o;
            RestoreViewStateFromSelectedModel();
        }, _ => true);

        // The default doctor comes from the site configuration; when no active doctor's Guid
        // matches it, the first active doctor is used.
        var currentSiteConfiguration = siteManager.LoadConfiguration();
        var defaultUserGuid = currentSiteConfiguration.DefaultUserGuid ?? Guid.Empty;
        _doctorModelList = userManager.GetActiveUserModelsByRoleName(RoleNames.Doctor).ToList();
        // Needs at least one active doctor, since First throws on an empty list; SingleOrDefault
        // also throws if two doctors share the default Guid.
        _selectedDoctor = _doctorModelList.SingleOrDefault(it => defaultUserGuid == it.Guid) ?? _doctorModelList.First();
    }

    /// <summary />
    public TextSnippetPanelViewModel TextSnippets { get; private set; }

    /// <summary />
    public OrderInformationPanelViewModel OrderInformationPanelViewModel { get; }

    /// <summary />
    public IFenterixUICommand RestoreViewStateCommand { get; private set; }

    /// <summary />
    public IFenterixUICommand AddFindingCommand { get; private set; }

    /// <summary />
    public IFenterixUICommand DeleteFindingCommand { get; private set; }

    /// <summary />
    public ObservableCollection<FindingViewModel> Items => _items;

    /// <summary />
    public bool FindingWithMatchingDoctorSelected
    {
        get
        {
            // No selection, or a finding without a responsible doctor, counts as not matching.
            if (_selectedItem?.Finding.ResponsibleDoctor == null)
                return false;
            return _selectedDoctor.Guid == _selectedItem.Finding.ResponsibleDoctor.Guid;
        }
    }

    /// <inheritdoc/>
    public bool MediaBaseModelSelected => Model.CurrentMediaBaseModel != null;

    /// <summary />
    public IEnumerable<IUserModel> DoctorModelList => _doctorModelList;

    /// <summary />
    public IUserModel SelectedDoctor
    {
        get => _selectedDoctor;
        set
        {
            CompareSetRaiseProperty(ref _selectedDoctor, value, () => SelectedDoctor);

            // Only the trailing unsaved blank finding takes the newly chosen doctor; saved
            // findings keep their recorded doctor.
            var lastModel = Items.LastOrDefault();
            if (lastModel is {Finding.IsTransient: true})
                lastModel.Finding.ResponsibleDoctor = value;

            foreach (var viewModel in Items)
                viewModel.RefreshDoctor();

            RaisePropertyChanged(() => FindingWithMatchingDoctorSelected);
        }
    }
    
    /// <summary />
    public FindingViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (_selectedItem == value)
                return;
            // The outgoing finding is saved before the switch, so edits are not lost when another
            // row is selected.
            CommitCurrentItem();

            // The handler is unhooked from the old item, so region changes on it no longer trigger
            // commits.
            if (_selectedItem != null)
                _selectedItem.PropertyChanged -= HandleFindingPropertyChanged;

            _selectedItem = value;

            if (_selectedItem != null)
                _selectedItem.PropertyChanged += HandleFindingPropertyChanged;

            RaisePropertyChanged(() => SelectedItem);
            RaisePropertyChanged(() => FindingWithMatchingDoctorSelected);
        }
    }

    /// <inheritdoc/>
    public IDiagnosisModel Model
    {
        get => _model;
        set
        {
            _model = value;
            // Every assignment adds a Refresh subscription on the given model, and then loads its
            // findings immediately.
            _model.CurrentMediaBaseModelChanged += Refresh;
            Refresh();
        }
    }

    private void Refresh()
    {
        // Posted to the UI dispatcher because media change events arrive on the publisher thread
        // and Items is bound to the grid.
        _uiDispatcher.BeginInvoke(() =>
        {
            Items.Clear();
            // The selection is cleared before the null check, so with no media the list is empty
            // and nothing is selected.
            SelectedItem = null;
            RaisePropertyChanged(() => MediaBaseModelSelected);

            var associatedMedia = Model.CurrentMediaBaseModel;
            if (associatedMedia == null)
                return;
            
            OrderInformationPanelViewModel.Refresh(associatedMedia);
            var findingModels = _findingManager.GetFindingsOfMedia(associatedMedia).ToList();

            Items.AddRange(findingModels.Select(it => new FindingViewModel(this, it, _siteManager)));
            
            // Example: media with two stored findings ends with three rows; the third is the new
            // blank finding, already selected by DoAddFinding.
            DoAddFinding();
            SelectedItem = Items.LastOrDefault();
        });
    }

    /// <inheritdoc/>
    public void RestoreViewStateFromSelectedModel()
    {
        // Findings saved without a view focus leave the viewer unchanged.
        if (SelectedItem?.Finding.ViewFocus == null)
            return;
        // May create a media session if none exists; focus is applied only when the workspace
        // implements IViewFocusStateProvider and accepts the stored state.
        var mediaSession = _mediaSessionManager.GetOrCreateCurrentMediaSession();
        if (mediaSession.CurrentMediaWorkspace is IViewFocusStateProvider focusStateProvider)
        {
            if (focusStateProvider.CanSetViewFocus(SelectedItem.Finding.ViewFocus))
                focusStateProvider.SetViewFocus(SelectedItem.Finding.ViewFocus);
        }
    }

    /// <inheritdoc/>
    public void TrySaveViewState(IFindingModel findingModel)
    {
        if (findingModel == null)
            return;
        // Unlike the restore path, this never creates a session; with no session or workspace the
        // finding is left unchanged.
        var currentWorkspace = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace;
        if (currentWorkspace == null)
            return;

        // Overwrites any earlier focus; a workspace that is not a focus provider stores null.
        findingModel.ViewFocus = TryGetViewFocus(currentWorkspace);
    }

    /// <inheritdoc/>
    public void CommitCurrentItem()
    {
        // Unedited or absent selections are not written back.
        if (_selectedItem is not { IsUserModified: true })
            return;

        try
        {
            _findingManager.SaveFindings(new[] { _selectedItem.Finding });
        }
        catch (LockException exception)
        {
            _logger.Error("Could not save findings because a lock exception occurred.", exception);
            // IsUserModified stays true after a lock failure, so a later commit tries to save
            // again.
            return;
        }

        _selectedItem.IsUserModified = false;

        // Without an associated media item the finding is saved but no notification is sent.
        if (_selectedItem.Finding.AssociatedMediaBaseModel == null) return;

        var mediaGuid = _selectedItem.Finding.AssociatedMediaBaseModel.Guid;
        // A media tree without a patient reports Guid.Empty as the patient ID.
        var patientGuid = _selectedItem.Finding.AssociatedMediaBaseModel.RootNode.Patient?.Guid ?? Guid.Empty;

        _notificationClient.Inform(new Evvovik.Sidexis.Business.Common.Contracts.Events.FindingAddedNotification(mediaGuid, patientGuid));
    }

    private static ViewFocusState TryGetViewFocus(IMediaWorkspaceModel currentWorkspace) => (currentWorkspace as IViewFocusStateProvider)?.GetViewFocus();

    /// <summary>
    /// An empty list always allows adding; otherwise the last row needs a region or text. Example:
    /// last row with region "" and text "  " returns false.
    /// </summary>
    private bool CanAddFinding()
    {
        if (!Items.Any())
            return true;

        var last = Items.Last();
        return !string.IsNullOrWhiteSpace(last.AnatomicRegionString) || !string.IsNullOrWhiteSpace(last.Text);
    }

    private void DoAddFinding()
    {
        var findingModel = _findingFactory();
        findingModel.ResponsibleDoctor = SelectedDoctor;
        findingModel.AssociatedMediaBaseModel = Model.CurrentMediaBaseModel;
        findingModel.Title = string.Empty;
        findingModel.Description = string.Empty;
        // Local time, not UTC, is stored as the creation time.
        findingModel.CreationTimeStamp = DateTime.Now;
        var viewModel = new FindingViewModel(this, findingModel, _siteManager);
        Items.Add(viewModel);
        // Selecting the new row commits the previously selected finding through the setter.
        SelectedItem = viewModel;
    }

    private bool CanDeleteFinding(FindingViewModel wrapper)
    {
        // Unsaved findings cannot be deleted, and neither can findings of another doctor or
        // findings without a doctor.
        return wrapper != null && !wrapper.Finding.IsTransient && wrapper.Finding.ResponsibleDoctor != null && wrapper.Finding.ResponsibleDoctor.Guid == _selectedDoctor.Guid ;
    }

    private void DoDeleteFinding(FindingViewModel wrapper)
    {
        // The field is cleared directly rather than through the setter, so the finding being
        // deleted is not committed first.
        if (SelectedItem == wrapper)
            _selectedItem = null;

        Items.Remove(wrapper);

        // Keeps at least one row by adding a blank finding when the last one is removed.
        if (!Items.Any())
            DoAddFinding();

        if (_selectedItem == null)
            SelectedItem = Items.Last();

        // The store delete runs only after the list and selection are updated.
        _findingManager.DeleteFinding(wrapper.Finding);
    }
    
    private void HandleFindingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A changed anatomic region is saved immediately; text edits wait for focus loss or a
        // selection change.
        if (nameof(FindingViewModel.AnatomicRegionString) == e.PropertyName)
            CommitCurrentItem();
    }
}
