using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Which notifications a <see cref="NotificationScope"/> lets go out while it is open.
    /// </summary>
    public enum NotificationScopeSelection
    {
        /// <summary>Every notification.</summary>
        All,
        /// <summary>Every notification; the scope marks one operation.</summary>
        Operation,
        /// <summary>Every notification; the scope marks a change made in this process.</summary>
        CurrentDomain,
        /// <summary>Only the notifications of the scope's types.</summary>
        Include,
        /// <summary>The scope's types only from the outermost scope, all others always.</summary>
        RootOnly,
        /// <summary>Only the notifications about patients.</summary>
        PatientNotifications,
        /// <summary>None.</summary>
        Suppress,
        /// <summary>None while it is open: what is published in it goes out once it closes.</summary>
        DisableSending
    }

    /// <summary>
    /// Limits the notifications that are published on this logical thread (it flows with async
    /// calls) until it is disposed. Scopes nest: the innermost one decides, and disposing it brings
    /// back the one around it.
    /// </summary>
    public sealed class NotificationScope : IDisposable
    {
        private const string PatientNotificationsNamespace = "VelnoLin.Data.Notifications.Dto.V1.Patients";
        private static readonly AsyncLocal<NotificationScope> CurrentScope = new AsyncLocal<NotificationScope>();
        private readonly List<Action> _held = new List<Action>();
        private bool _isDisposed;

        public NotificationScope(NotificationScopeSelection selection = NotificationScopeSelection.All, params Type[] notificationTypes)
        {
            Selection = selection;
            NotificationTypes = notificationTypes ?? Array.Empty<Type>();
            Parent = CurrentScope.Value;
            CurrentScope.Value = this;
        }

        /// <summary>
        /// Identifies this process among the clients of the notification service.
        /// </summary>
        public static Guid GlobalInstanceGuid { get; } = Guid.NewGuid();

        /// <summary>
        /// The innermost open scope, or null.
        /// </summary>
        public static NotificationScope Current
        {
            get => CurrentScope.Value;
            internal set => CurrentScope.Value = value;
        }

        public NotificationScopeSelection Selection { get; }

        public IReadOnlyCollection<Type> NotificationTypes { get; }

        public NotificationScope Parent { get; }

        /// <summary>
        /// Whether a notification of the given type may be published now.
        /// </summary>
        public static bool IsSendingAllowed(Type notificationType) => Current?.Allows(notificationType) ?? true;

        public bool Allows(Type notificationType)
        {
            switch (Selection)
            {
                case NotificationScopeSelection.Suppress:
                case NotificationScopeSelection.DisableSending:
                    return false;
                case NotificationScopeSelection.Include:
                    return IsListed(notificationType);
                case NotificationScopeSelection.RootOnly:
                    return Parent == null || !IsListed(notificationType);
                case NotificationScopeSelection.PatientNotifications:
                    return notificationType.Namespace == PatientNotificationsNamespace;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Holds a send back until this scope closes, if it disables sending.
        /// </summary>
        public bool Hold(Action send)
        {
            if (Selection != NotificationScopeSelection.DisableSending) return false;
            lock (_held)
                _held.Add(send);
            return true;
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            if (CurrentScope.Value == this)
                CurrentScope.Value = Parent;
            // Under the scope around this one.
            lock (_held)
                _held.ForEach(send => send());
        }

        private bool IsListed(Type notificationType) => NotificationTypes.Any(type => type.IsAssignableFrom(notificationType));
    }
}
