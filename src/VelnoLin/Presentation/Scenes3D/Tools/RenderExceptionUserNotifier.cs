/*
 * Limits how often a render-error message reaches the user. Each call compares the current UTC
 * time with the last notification time under a shared lock. When the configured interval has
 * passed, it records the new time, releases the lock and publishes a confirm message.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    using VelnoLin.Presentation.Scenes3D.Resources.Properties;

    public abstract class RenderExceptionUserNotifier
    {

        static RenderExceptionUserNotifier()
        { 
            // The interval in seconds is read from the PresentationConfiguration section, with 60
            // passed as the default.
            _notificationInterval = (ConfigurationManager.GetSection("PresentationConfiguration") as NameValueCollection).GetConfigurationValue("RenderExceptionNotificationInterval", 60d);
        }

        public static void NotifyUser()
        {
            var notificationTime = DateTime.UtcNow;
            var notificationLock = _notificationLock;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(notificationLock, ref lockTaken);

                // Exceptions are thrown at the start of a render cycle
                // Limit the number of these messages that appear to the user
                var secondsSinceLastNotification = notificationTime.Subtract(_lastNotification);

                // With a 60-second interval, a call made 30 seconds after the last notification
                // returns without showing anything.
                if (secondsSinceLastNotification.TotalSeconds < _notificationInterval)
                {
                    return;
                }

                // The time is stamped inside the lock, so only one of two concurrent callers past
                // the interval goes on to publish.
                _lastNotification = notificationTime;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(notificationLock);
                }
            }

            // The message is published after the lock is released, so event handlers never run
            // while it is held.
            FenterixEventAggregator.StaticGetEvent<ConfirmMessageEvent>()
                .Publish(new ConfirmMessage(Resources.MsgBox_RenderError, null, false));
        }

        private static readonly double _notificationInterval;
        private static readonly object _notificationLock = new object();
        /// <summary>
        /// Starting at MinValue lets the first call pass the interval check.
        /// </summary>
        private static DateTime _lastNotification = DateTime.MinValue;
    }
}
