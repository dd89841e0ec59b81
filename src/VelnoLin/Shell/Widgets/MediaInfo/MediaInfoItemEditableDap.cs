/*
 * Lets a user view and edit a media item's DAP as a percentage string. Reading formats
 * EffectiveDap times 100 with two decimals in the current culture. Writing parses the text, stores
 * it divided by 100 in CustomDap, calls Update and publishes a MediaInfoChangedNotification.
 * PropertyChanged is raised only when all of that succeeds. Reads and writes are serialized on a
 * private lock object. On failure the previous CustomDap is restored, a warning is logged and a
 * message is shown to the user, with a lock-specific text when the save fails on a LockException.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using MediaInfoChangeType = VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.MediaInfoChangeType;
using VelnoLin.Tools.Types;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    public class MediaInfoItemEditableDap : NotifyPropertyChangedBase
    {
        readonly object _lock;
        readonly IMediaBaseModel _mediaRoot;
        readonly IDialogService _dialogService;
        readonly ILogger _logger;
        readonly INotificationSendingManager _notificationSendingManager;
        readonly string _key;
        readonly string _unit;
        string _name;

        public MediaInfoItemEditableDap(string key, IMediaBaseModel mediaRoot, string unit,
            ILoggerService loggerService, IDialogService dialogService, INotificationManager notificationManager,
            INotificationSendingManager notificationSendingManager)
        {
            _lock = new object();
            _key = key;
            _mediaRoot = mediaRoot;
            _unit = unit;
            _logger = loggerService.GetLogger(GetType());
            _dialogService = dialogService;
            // Registration is done once per instance at construction, so the type is known to the
            // notification system before UpdateDap publishes it.
            notificationManager.RegisterNotificationType(typeof(MediaInfoChangedNotification));
            _notificationSendingManager = notificationSendingManager;
        }

        public string Key => _key;

        /// <summary>
        /// Gets / Sets the <see cref="Key"/> value for this instance as a <see cref="string"/> formatted by
        /// currently selected culture.
        /// </summary>
        public string Value
        {
            get
            {
                string display;
                lock (_lock)
                {
                    display = GetDapDisplay(_mediaRoot);
                }

                return display;
            }
            set
            {
                SetValue(value);
            }
        }

        public string Unit => _unit;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public static string GetDapDisplay(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel.EffectiveDap == null) return string.Empty;

            // A null EffectiveDap gives an empty string. For example, 0.125 becomes 12.5, shown as
            // "12.50" under en-US or "12,50" under de-DE.
            return $"{string.Format(CultureInfo.CurrentCulture, "{0:0.00}", mediaBaseModel.EffectiveDap * 100)}";
        }

        void SetValue(string value)
        {
            bool saveResult;
            lock (_lock)
            {
                // UpdateDap catches every exception and returns false on any failure or
                // unparseable text. PropertyChanged is raised after the lock is released.
                saveResult = UpdateDap(value);
            }

            if (saveResult)
            {
                RaisePropertyChanged(nameof(Value));
            }
        }

        bool UpdateDap(string value)
        {
            bool saveResult = false;

            try
            {
                // NumberStyles.Any also accepts group separators, signs, currency symbols and
                // exponents. Text that does not parse leaves the value unchanged and shows no
                // message. Under de-DE, "12,50" parses to 12.5 and is stored as 0.125.
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var doubleResult))
                {
                    // The previous CustomDap is kept so both inner catch blocks can roll the
                    // in-memory value back.
                    var customScale = _mediaRoot.CustomDap;

                    try
                    {
                        _mediaRoot.CustomDap = (doubleResult / 100);

                        _mediaRoot.Update();

                        // The notification is marked LocalOnly and is published within a scope
                        // that selects the current domain.
                        using (var writeScope = new NotificationScope(NotificationScopeSelection.CurrentDomain))
                        {
                            _notificationSendingManager.PublishNotificationAsync(
                                new PublishUseCaseNotificationRequest(new MediaInfoChangedNotification
                                    (_mediaRoot.Guid, MediaInfoChangeType.LocalOnly)));
                        }

                        saveResult = true;
                    }
                    catch (LockException lockEx)
                    {
                        _mediaRoot.CustomDap = customScale;

                        // A lock failure gets a message built from the validation state, the media
                        // Guid and the blocking locks, shown under the info title instead of the
                        // warning title.
                        TraceExecutionException(BasicResources.InfoMessageTitle,
                            LockerDefinitions.CreateLockFailedMessage(lockEx.LockerValidationState,
                                _mediaRoot.Guid,
                                lockEx.BlockingLockInfos), lockEx);
                    }
                    catch (Exception innerEx)
                    {
                        _mediaRoot.CustomDap = customScale;

                        TraceExecutionException(innerEx);
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer handler covers exceptions raised outside the inner try, such as from
                // parsing or reading CustomDap, where nothing has been changed yet and no rollback
                // is needed.
                TraceExecutionException(ex);
            }

            return saveResult;
        }

        /// <summary>
        /// CallerMemberName fills commandMethodName with the calling method's name, so the log
        /// names the method where the failure happened.
        /// </summary>
        void TraceExecutionException(string caption, string message, Exception exception,
            [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".", exception);
            _dialogService.ShowUserMessage(caption, message);
        }

        void TraceExecutionException(Exception exception,
            [CallerMemberName] string commandMethodName = null)
        {
            // The single-argument form shows the exception's message inserted into
            // WarningMessageOnError. It forwards commandMethodName so the log still names the
            // original caller, not this overload.
            TraceExecutionException(BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }
    }
}
