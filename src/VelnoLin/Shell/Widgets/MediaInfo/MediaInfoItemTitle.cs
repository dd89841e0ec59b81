/*
 * Exposes a media root's name as an editable title that a view can bind to. Reads and writes of
 * the name go through one lock. A write stores the new name on the model and calls Update; if that
 * throws, the old name is put back and the user sees a message. Value change notification is
 * raised only after a write succeeds.
 */
using System;
using System.Runtime.CompilerServices;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Represents a common title in the media info widget.
    /// </summary>
    public class MediaInfoItemTitle : NotifyPropertyChangedBase
    {
        private readonly object _lock = new object();
        private readonly IMediaBaseModel _mediaRoot;

        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        private readonly string _key;
        private string _name;

        public MediaInfoItemTitle(string key, IMediaBaseModel mediaRoot, ILoggerService loggerService, IDialogService dialogService)
        {
            _key = key;
            _mediaRoot = mediaRoot;
            _dialogService = dialogService;

            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// The key of the media info item. Single Source of Truth.
        /// </summary>
        public string Key => _key;

        /// <summary>
        /// The value of the media info item. Synchronized thread-safe since it can also be edited by a presenter.
        /// </summary>
        public string Value
        {
            get
            {
                // Uses the same lock as the update path, so a read cannot see a name that is about
                // to be rolled back.
                lock (_lock)
                    return _mediaRoot.Name;
            }
            set => SetValue(value);
        }

        /// <summary>
        /// The name of the controller for the resource management (e.g EditButton).
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        private void SetValue(string value)
        {
            bool changed;

            // The lock spans the assignment, Update and any rollback, so these steps run as one
            // unit.
            lock (_lock)
            {
                changed = UpdateTitle(value);
            }

            // Raised after the lock is released, and only on success; a failed edit raises no
            // event.
            if (changed)
            {
                RaisePropertyChanged(nameof(Value));
            }
        }

        private bool UpdateTitle(string value)
        {
            try
            {
                var oldValue = _mediaRoot.Name;

                try
                {
                    // Empty or whitespace-only input is stored as null, e.g. "   " becomes null.
                    _mediaRoot.Name = string.IsNullOrWhiteSpace(value) ? null : value;
                    _mediaRoot.Update();

                    return true;
                }
                catch (LockException e)
                {
                    // Restores the previous name so the model does not keep a name whose update
                    // failed. The message is built from the lock validation state, the media Guid
                    // and the blocking locks, and is shown under the info title.
                    _mediaRoot.Name = oldValue;

                    TraceExecutionException(BasicResources.InfoMessageTitle,
                        LockerDefinitions.CreateLockFailedMessage(e.LockerValidationState, _mediaRoot.Guid,
                            e.BlockingLockInfos), e, nameof(UpdateTitle));

                    return false;
                }
                catch (Exception ex)
                {
                    // Any other failure is also rolled back, then reported with the generic
                    // warning title and message.
                    _mediaRoot.Name = oldValue;

                    TraceExecutionException(ex, nameof(UpdateTitle));
                }

                return false;
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner handlers, such as reading the old name or
                // errors thrown during rollback or reporting.
                TraceExecutionException(ex, nameof(UpdateTitle));
                return false;
            }
        }

        private void TraceExecutionException(string caption, string message, Exception exception,
            [CallerMemberName] string commandMethodName = null)
        {
            // Logs a warning that names the calling method, then shows the caption and message to
            // the user.
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".",
                exception);
            _dialogService.ShowUserMessage(caption, message);
        }

        private void TraceExecutionException(Exception exception,
            [CallerMemberName] string commandMethodName = null)
        {
            // Wraps the exception text in the generic warning message resource.
            TraceExecutionException(BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message),
                exception, commandMethodName);
        }
    }
}
