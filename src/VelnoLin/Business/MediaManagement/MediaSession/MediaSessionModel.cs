using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Types;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// The media session: the media workspaces that are open for the registered patient, the current one among them,
    /// and their round trip to the persisted session.
    /// </summary>
    public class MediaSessionModel : NotifyPropertyChangedBase, IMediaSessionModelInternal
    {
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ChangeActionList<IMediaWorkspaceModel> _workspaces;
        private IMediaWorkspaceModel _currentMediaWorkspace;
        private string _title;
        private Guid _backupGuid = Guid.Empty;
        private int _backupKey;

        public MediaSessionModel(IMediaWorkspaceManager mediaWorkspaceManager, IMediaWorkspaceSelectionStrategies selectionStrategies, IFenterixEventAggregator eventAggregator, IPatientRegistrationManager patientRegistrationManager)
        {
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _selectionStrategies = selectionStrategies;
            _eventAggregator = eventAggregator;
            _workspaces = new ChangeActionList<IMediaWorkspaceModel>(() => RaisePropertyChanged(nameof(OpenMediaWorkspaces)));
            Guid = Guid.NewGuid();
            CreationTimeStamp = DateTime.Now;
            LastModified = CreationTimeStamp;
            PatientGuid = patientRegistrationManager.RegisteredPatient?.Guid;
        }

        public Guid Guid { get; private set; }

        public DateTime CreationTimeStamp { get; private set; }

        public DateTime LastModified { get; private set; }

        public string Title => _title;

        /// <summary>A session without a title is saved anonymously.</summary>
        public bool IsAnonymous => string.IsNullOrWhiteSpace(_title);

        public IMediaWorkspaceSelectionStrategy DefaultSelectionStrategy => _selectionStrategies.OpenThenCatalog;

        public IMediaWorkspaceModel CurrentMediaWorkspace
        {
            get { return _currentMediaWorkspace; }
            set
            {
                var oldWorkspace = _currentMediaWorkspace;
                if (ReferenceEquals(oldWorkspace, value))
                {
                    return;
                }

                if (value != null && !_workspaces.Contains(value))
                {
                    throw new FenterixInvalidOperationException("The current media workspace must be one of the open media workspaces.");
                }

                _currentMediaWorkspace = value;
                RaisePropertyChanged(nameof(CurrentMediaWorkspace));
                _eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Publish(new CurrentMediaWorkspaceChangedEventArgs(this, oldWorkspace, value));
            }
        }

        public IFenterixReadOnlyList<IMediaWorkspaceModel> OpenMediaWorkspaces => _workspaces;

        /// <summary>The database key of the persisted session; 0 while it was never saved.</summary>
        public int MediaSessionId { get; private set; }

        public Guid? PatientGuid { get; private set; }

        public bool TryAddMedia(IEnumerable<IMediaSummaryContainer> media, out IMediaWorkspaceModel receivingWorkspace, out IEnumerable<IMediaFrameModel> mediaFrames)
        {
            return TryAddMedia(DefaultSelectionStrategy, media, out receivingWorkspace, out mediaFrames);
        }

        public bool TryAddMedia(IMediaWorkspaceSelectionStrategy workspaceSelector, IEnumerable<IMediaSummaryContainer> media, out IMediaWorkspaceModel receivingWorkspace, out IEnumerable<IMediaFrameModel> mediaFrames)
        {
            var mediaList = media.ToList();
            receivingWorkspace = GetOrOpen(workspaceSelector.SelectWorkspace(mediaList));
            mediaFrames = Enumerable.Empty<IMediaFrameModel>();
            if (receivingWorkspace == null)
            {
                return false;
            }

            receivingWorkspace.Add(mediaList, out mediaFrames);
            LastModified = DateTime.Now;
            return true;
        }

        public IEnumerable<MemCostToken> CalcTryAddMediaMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            return CalcTryAddMediaMemCost(DefaultSelectionStrategy, media);
        }

        public IEnumerable<MemCostToken> CalcTryAddMediaMemCost(IMediaWorkspaceSelectionStrategy selector, IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaList = media.ToList();
            var workspace = selector.SelectWorkspace(mediaList);
            return workspace == null ? Enumerable.Empty<MemCostToken>() : workspace.CalcAddMemCost(mediaList);
        }

        /// <summary>
        /// The frames go to an open workspace that can take them (the current one first) where the selector looks at
        /// open workspaces, else to a new instance of a catalog workspace that can take them.
        /// </summary>
        public bool TryAddFrames(IMediaWorkspaceSelectionStrategy workspaceSelector, AddFramesContext addFramesContext, out IMediaWorkspaceModel receivingWorkspace)
        {
            bool open = !(workspaceSelector is ICatalogMediaWorkspaceSelectionStrategy);
            bool catalog = !(workspaceSelector is IOpenMediaWorkspaceSelectionStrategy);
            IMediaWorkspaceBase candidate = null;
            if (open)
            {
                candidate = new[] { _currentMediaWorkspace }.Concat(_workspaces).FirstOrDefault(workspace => workspace != null && workspace.CanAdd(addFramesContext));
            }

            if (candidate == null && catalog)
            {
                candidate = _mediaWorkspaceManager.MediaWorkspaceCatalog.FirstOrDefault(prototype => prototype.CanAdd(addFramesContext));
            }

            receivingWorkspace = GetOrOpen(candidate);
            if (receivingWorkspace == null)
            {
                return false;
            }

            receivingWorkspace.Add(addFramesContext);
            LastModified = DateTime.Now;
            return true;
        }

        public IEnumerable<QueryObjection> CanRemoveQuery(IMediaWorkspaceModel workspace)
        {
            return workspace == null ? QueryObjection.None : workspace.CanCloseQuery();
        }

        public void Add(IMediaWorkspaceModel workspace)
        {
            if (workspace == null || _workspaces.Contains(workspace))
            {
                return;
            }

            _workspaces.Add(workspace);
            LastModified = DateTime.Now;
        }

        /// <summary>
        /// Closes the workspace and takes it out of the session; when it was the current one, none is current until the
        /// caller chooses the next.
        /// </summary>
        public void Remove(IMediaWorkspaceModel workspace)
        {
            int index = _workspaces.IndexOf(workspace);
            if (index < 0)
            {
                return;
            }

            workspace.OnClosing();
            _workspaces.RemoveAt(index);
            if (ReferenceEquals(_currentMediaWorkspace, workspace))
            {
                CurrentMediaWorkspace = null;
            }

            workspace.OnClosed();
            LastModified = DateTime.Now;
            _eventAggregator.GetEvent<MediaWorkspaceClosedEvent>().Publish(new MediaWorkspaceClosedEventArgs(this, workspace));
        }

        /// <summary>
        /// Removes the current workspace; returns its former index among the open workspaces, or -1 without one.
        /// </summary>
        public int RemoveCurrentWorkspace()
        {
            var workspace = _currentMediaWorkspace;
            int index = workspace == null ? -1 : _workspaces.IndexOf(workspace);
            if (index >= 0)
            {
                Remove(workspace);
            }

            return index;
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _workspaces.ToList().SelectMany(workspace => workspace.CanCloseQuery()).ToList();
        }

        public void OnClosing()
        {
            foreach (var workspace in _workspaces.ToList())
            {
                workspace.OnClosing();
            }
        }

        public void OnClosed()
        {
            foreach (var workspace in _workspaces.ToList())
            {
                workspace.OnClosed();
            }
        }

        public MediaSessionPersistenceBag ToDto()
        {
            var workspaces = _workspaces.OfType<IMediaWorkspaceModelInternal>().Where(workspace => workspace.ShouldBePersisted()).Select(workspace => workspace.ToDto()).ToList();
            var dto = new MediaSessionDto
            {
                Guid = Guid,
                Key = MediaSessionId,
                PatientGuid = PatientGuid ?? Guid.Empty,
                Title = _title,
                CreationTimeStamp = CreationTimeStamp,
                LastModified = LastModified,
                CurrentMediaWorkspaceGuid = _currentMediaWorkspace?.Guid,
                MediaWorkspaceDtos = workspaces.Select(workspace => workspace.Dto).ToList()
            };
            return new MediaSessionPersistenceBag(dto, workspaces);
        }

        /// <summary>
        /// Opens a workspace of each persisted workspace's type from the catalog and restores it; the persisted
        /// current workspace becomes current.
        /// </summary>
        public WorkspaceRestorationResult FromDto(Guid expectedPatientGuid, MediaSessionPersistenceBag persistedSession)
        {
            var dto = persistedSession.Dto;
            if (dto.PatientGuid != expectedPatientGuid)
            {
                return new WorkspaceRestorationResult(false, new[] { WorkspaceRestorationIssue.NoValidWorkspace });
            }

            Guid = dto.Guid;
            MediaSessionId = dto.Key;
            PatientGuid = dto.PatientGuid;
            _title = dto.Title;
            CreationTimeStamp = dto.CreationTimeStamp;
            LastModified = dto.LastModified;

            bool success = true;
            var issues = new List<WorkspaceRestorationIssue>();
            var restored = new List<IMediaWorkspaceModelInternal>();
            foreach (var persistedWorkspace in persistedSession.Workspaces)
            {
                var prototype = _mediaWorkspaceManager.MediaWorkspaceCatalog.FirstOrDefault(candidate => candidate.LogicalTypeName == persistedWorkspace.Dto.WorkspaceType);
                if (prototype == null)
                {
                    success = false;
                    issues.Add(WorkspaceRestorationIssue.WorkspaceTypeNotFound);
                    continue;
                }

                var workspace = _mediaWorkspaceManager.GetInstance(prototype);
                var result = workspace.FromDto(expectedPatientGuid, persistedWorkspace);
                issues.AddRange(result.Issues);
                if (!result.OverallSuccess)
                {
                    success = false;
                    continue;
                }

                Add(workspace);
                restored.Add(workspace);
            }

            foreach (var workspace in restored)
            {
                workspace.OnRestoreCompleted();
                workspace.OnActivated();
            }

            var current = _workspaces.FirstOrDefault(workspace => workspace.Guid == dto.CurrentMediaWorkspaceGuid);
            if (current != null)
            {
                CurrentMediaWorkspace = current;
            }

            RaisePropertyChanged(nameof(Title));
            return new WorkspaceRestorationResult(success, issues);
        }

        public void UpdateCreationTimeStamp(DateTime dateTime)
        {
            CreationTimeStamp = dateTime;
            RaisePropertyChanged(nameof(CreationTimeStamp));
        }

        public void UpdateTitle(string title)
        {
            _title = title;
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(IsAnonymous));
        }

        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return new ISessionPersistenceAware[] { this }.Concat(_workspaces.OfType<ISessionPersistenceAware>().SelectMany(workspace => workspace.GetPersistenceObjects()));
        }

        public void ResetGuid()
        {
            if (_backupGuid == Guid.Empty)
            {
                return;
            }

            Guid = _backupGuid;
            _backupGuid = Guid.Empty;
        }

        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        public void UpdateGuid(Guid newGuid)
        {
            if (newGuid == Guid.Empty)
            {
                throw new FenterixInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");
            }

            _backupGuid = Guid;
            Guid = newGuid;
        }

        public void UpdateKey(int newKey)
        {
            if (newKey == 0)
            {
                throw new FenterixInvalidArgumentException("The value of the given new key for the id is 0 what is not allowed. Please use ClearKey().");
            }

            _backupKey = MediaSessionId;
            MediaSessionId = newKey;
        }

        public void ResetKey()
        {
            if (_backupKey == 0)
            {
                return;
            }

            MediaSessionId = _backupKey;
            _backupKey = 0;
        }

        public void ClearKey()
        {
            MediaSessionId = 0;
            _backupKey = 0;
        }

        /// <summary>
        /// An open workspace of this session stays; a catalog prototype gives a new workspace that joins the session.
        /// </summary>
        private IMediaWorkspaceModel GetOrOpen(IMediaWorkspaceBase selected)
        {
            if (selected is IMediaWorkspacePrototype prototype && _mediaWorkspaceManager.IsCatalogItem(prototype))
            {
                var instance = _mediaWorkspaceManager.GetInstance(prototype);
                Add(instance);
                return instance;
            }

            return selected as IMediaWorkspaceModel;
        }
    }
}
