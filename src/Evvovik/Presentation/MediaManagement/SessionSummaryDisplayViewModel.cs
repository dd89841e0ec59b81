/*
 * Holds the state behind a media session summary: the editable session name and its last committed
 * value, validation through IDataErrorInfo, and derived values such as workspace counts per icon
 * and whether this session is the one currently open. The two constructors wire the rename command
 * differently. The parameterless one raises RenameSessionEvent for a listener to persist, while
 * the other writes straight to the persistence gateway. Each new summary goes through UpdateData,
 * which resets the edited name and its baseline and then raises ReleaseRenameFocusEvent. The
 * indexer's validation result feeds the rename command's can-execute state, so a blank or
 * duplicate name blocks saving.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;
using MediaResources = Evvovik.MediaManagement.Resources.Properties.Resources;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    ///     Data Model for Summary View of Patient-Session
    /// </summary>
    public class SessionSummaryDisplayViewModel : NotifyPropertyChangedBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Read-only and assigned in both constructors; the wrapped action and its can-execute test
        /// differ by constructor.
        /// </summary>
        private readonly FenterixUICommand _renameSessionCommand;

        private IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        private IMediaSessionManager _mediaSessionManager;
        /// <summary>
        /// Set only by Validate, which the indexer calls; while true, it blocks both rename paths.
        /// </summary>
        private bool _validationError;
        /// <summary>
        /// The edited name; while it is null, SessionName falls back to the summary's Title.
        /// </summary>
        private string _sessionName;
        /// <summary>
        /// The baseline name. It is taken from the title on load and after a rename through the
        /// event path; RevertChanges restores it and CanSaveSession compares against it.
        /// </summary>
        private string _fixedSessionName;

        private MediaSessionSummary _mediaSessionSummary;
        private IMediaSessionIconRegistrar _mediaSessionIconRegistrar;

        private BitmapImage _previewImage;
        private bool _hasChanges;

        #endregion Fields

        #region Events

        /// <summary>
        ///     Raised when the user hits ENTER on any Rename-TextBox
        /// </summary>
        public event EventHandler<RenameSessionEventArgs> RenameSessionEvent = (sender, args) => { };

        /// <summary>
        /// The no-op default handlers let these events be raised without a null check, even from
        /// UpdateData in the second constructor, before anyone can subscribe.
        /// </summary>
        public event Action ReleaseRenameFocusEvent = () => { };

        #endregion Events

        #region Constructors

        /// <summary>
        /// This is a blank constructor. We must have it because it is called at design-time.
        /// The other constructor is called at run-time.
        /// </summary>
        public SessionSummaryDisplayViewModel()
        {
            // Here a rename raises RenameSessionEvent and is allowed only while CanSaveSession
            // holds; the reset command is enabled exactly when rename is not.
            _renameSessionCommand = new FenterixUICommand(
                new Action(ExecuteRenameSessionCommand), 
                new Func<bool>(CanExecuteRenameSessionCommand));

            ResetSessionNameCommand = new FenterixUICommand(new Action(()
                =>
                {
                 
                }),
                    new Func<bool>(() => !CanExecuteRenameSessionCommand()));
        }



        /// <summary>
        ///     Constructors for use at runtime
        /// </summary>
        /// <param name="mediaSessionSummary">the sessions information</param>
        /// <param name="mediaSessionIconRegistrar">the media session icon registrar</param>
        /// <param name="mediaSessionPersistenceGateway">the media session persistence gateway</param>
        /// <param name="mediaSessionManager">the media session manager</param>
        public SessionSummaryDisplayViewModel(MediaSessionSummary mediaSessionSummary, IMediaSessionIconRegistrar mediaSessionIconRegistrar, IMediaSessionPersistenceGateway mediaSessionPersistenceGateway, IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            _mediaSessionSummary = mediaSessionSummary;
            _mediaSessionManager = mediaSessionManager;

            // A rename here persists through the gateway and depends only on IsValid, so the name
            // does not have to differ from the baseline. Reset reverts the name and is enabled
            // exactly when rename is not.
            _renameSessionCommand = new FenterixUICommand(
               new Action(ExecuteRenameSessionInGaleryCommand),
               new Func<bool>(CanExecuteRenameSessionInGaleryCommand));

            ResetSessionNameCommand = new FenterixUICommand(new Action(RevertChanges),
                    new Func<bool>(() => !CanExecuteRenameSessionInGaleryCommand()));
            
            // Runs after all fields are assigned, so the name, the baseline and the notifications
            // all reflect the given summary.
            UpdateData();


        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     The <see cref="MediaSessionSummary" />
        /// </summary>
        public MediaSessionSummary MediaSessionSummary
        {
            get { return _mediaSessionSummary; }
            set
            {
                // A pending, allowed rename of the previous session is committed for that session
                // if the new value is null or a different session. Example: session X's name is
                // edited from "Scan" to "Scan 2" and then session Y is shown; RenameSessionEvent
                // carries X's Guid and "Scan 2", and UpdateData then loads Y's title. With the
                // same Guid nothing is committed, and UpdateData overwrites the edit with the
                // title.
                if (_mediaSessionSummary != null && CanExecuteRenameSessionCommand())
                {
                    if (value == null || value.Guid != _mediaSessionSummary.Guid)
                    {
                        ExecuteRenameSessionCommand();
                    }
                }
                _mediaSessionSummary = value;
                
                // UpdateData returns early for null, so the name and the baseline keep their
                // previous values.
                UpdateData();
            }
        }

        /// <summary>
        ///     The WorkSpaces for given <see cref="MediaSessionSummary" />
        /// </summary>
        public Dictionary<Uri, int> WorkSpaces
        {
            get
            {
                // A new dictionary is built on each read; views pick up changes only through the
                // WorkSpaces notifications raised in UpdateData and in the registrar setter.
                var workSpaces = new Dictionary<Uri, int>();

                // Returns an empty dictionary rather than null when there is nothing to group.
                if (MediaSessionSummary == null || MediaSessionIconRegistrar == null)
                {
                    return workSpaces;
                }

                // Counts are per workspace type, e.g. three workspaces of type A and one of B give
                // two entries, 3 and 1. Types mapped to the same icon Uri share one summed entry.
                var groupBy = MediaSessionSummary.Workspaces.GroupBy(
                        x => MediaSessionIconRegistrar.GetIconForWorkspaceTypeOrDefault(x.WorkspaceType));


                // GroupBy yields each icon Uri once, so Add never meets a duplicate key.
                foreach (var group in groupBy)
                {
                    workSpaces.Add(group.Key, group.Count());
                }

                return workSpaces;

            }
        }

        /// <summary>
        ///     Reference to the Gateway
        /// </summary>
        public IMediaSessionPersistenceGateway MediaSessionPersistenceGateway
        {
            get { return _mediaSessionPersistenceGateway; }
            set
            {
                _mediaSessionPersistenceGateway = value;
                RaisePropertyChanged(() => MediaSessionPersistenceGateway);
            }
        }
        /// <summary>
        ///     Gets or sets the media session icon registrar.
        /// </summary>
        /// <value>The media session icon registrar.</value>
        public IMediaSessionIconRegistrar MediaSessionIconRegistrar
        {
            get { return _mediaSessionIconRegistrar; }
            set
            {
                _mediaSessionIconRegistrar = value;
                // The grouping depends on the registrar, so WorkSpaces is the property that must
                // be read again; nothing is raised for this property itself.
                RaisePropertyChanged(() => WorkSpaces);
            }
        }
        /// <summary>
        /// Gets or sets the media session manager.
        /// </summary>
        /// <value>The media session manager.</value>
        public IMediaSessionManager MediaSessionManager
        {
            get { return _mediaSessionManager; }
            set
            {
                _mediaSessionManager = value;
                RaisePropertyChanged(() => MediaSessionManager);
            }
        }
        /// <summary>
        ///     Gets or sets the name of the session.
        /// </summary>
        /// <value>The name of the session.</value>
        public string SessionName
        {
            get
            {
                // Falls back to the title only while no edit is stored; once the field is set,
                // even to an empty string, the stored value wins.
                if (_sessionName == null && MediaSessionSummary != null)
                {
                    return MediaSessionSummary.Title;
                }
                return _sessionName;
            }
            set
            {
                _sessionName = value;
                RaisePropertyChanged(() => SessionName);
                // There is no equality check, so every assignment refreshes rename availability,
                // because CanSaveSession compares this name with the baseline, and also the
                // opened-session hint.
                RenameSessionCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => SessionOpenedHint);
            }
        }
        /// <summary>
        /// Gets the last changed.
        /// </summary>
        /// <value>The last changed.</value>
        public DateTime LastChanged { get { return MediaSessionSummary?.LastModified ?? DateTime.Now; } }
        /// <summary>
        /// Gets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime CreationTime { get { return MediaSessionSummary?.CreationTimeStamp ?? DateTime.Now; } }
        /// <summary>
        /// Gets or sets the preview image.
        /// </summary>
        /// <value>The preview image.</value>
        public BitmapImage PreviewImage
        {
            get { return _previewImage; }
            set
            {
                // Assigning the same instance raises no notification.
                if (_previewImage == value) return;
                _previewImage = value;
                RaisePropertyChanged(() => PreviewImage);
            }
        }

        public bool IsReadonly
        {
            get
            {
                // True exactly when the summary is the session currently open, since only then is
                // the hint non-empty.
                return !string.IsNullOrEmpty(SessionOpenedHint);
            }
        }

        public string SessionOpenedHint
        {
            get
            {
                // Reads MediaSessionManager without a null check once a summary is set, so the
                // manager must be assigned before a summary arrives.
                if (MediaSessionSummary == null || MediaSessionManager.CurrentMediaSession == null)
                {
                    return string.Empty;
                }

                if (!MediaSessionSummary.Guid.Equals(MediaSessionManager.CurrentMediaSession.Guid))
                {
                    return string.Empty;
                }

                return MediaResources.Tooltip_SessionIsOpened;
            }
        }

        public FenterixUICommand RenameSessionCommand
        {
            get { return _renameSessionCommand; }
        }

        public FenterixUICommand ResetSessionNameCommand { get; private set; }

        public bool IsAllowedToRenameSession
        {
            // No session, or an anonymous one, cannot be renamed; the indexer likewise skips
            // validating anonymous sessions.
            get { return MediaSessionSummary != null && !MediaSessionSummary.IsAnonymousSession; }
        }

        public string Error
        {
            // The object-level IDataErrorInfo error is always empty; errors are reported per
            // property through the indexer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Contains <see cref="HasChanges"/>
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                // Notifies only on a real change, and also raises HasSessionOrNameChanges because
                // that property reads this flag.
                if (value == _hasChanges)
                {
                    return;
                }

                _hasChanges = value;
                RaisePropertyChanged(() => HasChanges);
                RaisePropertyChanged(() => HasSessionOrNameChanges);
            }
        }

        /// <summary>
        /// True if BookmarkChanges or MediaSessionName was changed
        /// </summary>
        public bool HasSessionOrNameChanges
        {
            get
            {
                // True when the flag is set, when the edited name differs from the summary's
                // title, or when there is no summary but the name is not blank. Example: title
                // "Scan" and name "Scan " give true, because the comparison is exact.
                if (_hasChanges)
                {
                    return true;
                }

                if (MediaSessionSummary != null && MediaSessionSummary.Title != SessionName)
                {
                    return true;
                }

                if (MediaSessionSummary == null && !string.IsNullOrWhiteSpace(SessionName))
                {
                    return true;
                }

                return false;
            }
        }

        private bool CanSaveSession
        {
            get
            {
                // Needs the name to differ from the baseline by an ordinal, case-sensitive
                // comparison ("scan" against "Scan" counts), the session not to be the one open in
                // the manager, and no validation error. With no summary the result is false.
                if (MediaSessionSummary != null && !string.Equals(_fixedSessionName, SessionName))
                {
                    //// if the MediaSessionSummary is the same as the opened one, changing the name not allowed
                    return (MediaSessionManager.CurrentMediaSession == null
                            || !MediaSessionSummary.Guid.Equals(MediaSessionManager.CurrentMediaSession.Guid))
                           && !_validationError;
                }
                return false;
            }
        }

        /// <summary>
        /// Validation happens as a side effect of reading an error: each read sets or clears the
        /// error flag through Validate, which refreshes the rename command. Only "SessionName" of a
        /// non-anonymous session is checked; any other column, a missing session or an anonymous
        /// one clears the flag.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName.Equals("SessionName") && MediaSessionSummary != null && !MediaSessionSummary.IsAnonymousSession)
                {
                    if (string.IsNullOrWhiteSpace(SessionName))
                    {
                        Validate(true);
                        return MediaResources.Error_SessionNameShouldNotBeEmpty;
                    }

                    // Asks the gateway for the patient's sessions, leaves out this session by Guid
                    // and compares lower-cased titles, so "Scan" clashes with another session
                    // named "SCAN". The gateway must be set for this check.
                    var duplicatedNames =
                        _mediaSessionPersistenceGateway.GetSessionsForPatient(MediaSessionSummary.PatientGuid, false)
                            .Where(session => !session.Guid.Equals(_mediaSessionSummary.Guid))
                            .Where(session => session.Title.ToLower().Equals(SessionName.ToLower()));

                    if (duplicatedNames.Any())
                    {
                        Validate(true);
                        return MediaResources.Error_SessionNameAlreadyExists;
                    }
                }

                Validate(false);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverts all changes to the original state
        /// </summary>
        public void RevertChanges()
        {
            // Goes through the SessionName setter so bindings and the rename command refresh;
            // afterwards CanSaveSession is false because the name and the baseline match.
            SessionName = _fixedSessionName;
        }

        public bool IsValid
        {
            // Reflects only the last indexer result; the gateway rename command's can-execute
            // depends on it alone.
            get { return !_validationError; }
        }

        #endregion Public Properties

        #region Private Method

        private void Validate(bool error)
        {
            _validationError = error;

            // CanSaveSession and IsValid both read the flag, so the rename command has to query
            // again.
            RenameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => SessionOpenedHint);
            RaisePropertyChanged(() => IsReadonly);
        }

        /// <summary>
        ///     Updates all data
        /// </summary>
        private void UpdateData()
        {
            // Nothing is reset for a null summary; the old name and baseline remain.
            if (_mediaSessionSummary == null)
            {
                return;
            }

            // The name is set first and the baseline is copied from it, so the two match and no
            // rename is pending right after loading.
            SessionName = _mediaSessionSummary.Title;
            _fixedSessionName = SessionName;

            RaisePropertyChanged(() => LastChanged);
            RaisePropertyChanged(() => WorkSpaces);
            RaisePropertyChanged(() => CreationTime);

            _renameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => SessionOpenedHint);
            RaisePropertyChanged(() => IsReadonly);

            // Lets the view take focus out of the rename box once new data has been loaded.
            ReleaseRenameFocusEvent();

       }

        private void ExecuteRenameSessionCommand()
        {
            // Does not persist anything itself: a listener receives the session's Guid and the
            // edited name. A summary must be present, because the Guid is read from it.
            RenameSessionEvent(this, new RenameSessionEventArgs { Guid = MediaSessionSummary.Guid, Title = SessionName });
            // Moving the baseline to the new name disables the command, and a later revert keeps
            // the renamed value.
            _fixedSessionName = SessionName;

            RenameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => SessionOpenedHint);
            RaisePropertyChanged(() => IsReadonly);
        }
        private bool CanExecuteRenameSessionCommand()
        {
            return CanSaveSession;
        }

        private void ExecuteRenameSessionInGaleryCommand()
        {
            // Writes directly through the gateway; the baseline is not updated here.
            _mediaSessionPersistenceGateway.RenameSession(_mediaSessionSummary.Guid, SessionName);
        }

        private bool CanExecuteRenameSessionInGaleryCommand()
        {
            // Checks only validity, not whether the name has changed.
            return IsValid;
        }


        #endregion Private Method
    }
}
