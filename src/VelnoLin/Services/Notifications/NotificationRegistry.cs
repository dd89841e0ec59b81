using System;
using System.Collections.Concurrent;

namespace VelnoLin.Services.Notifications
{
    /// <inheritdoc />
    public class NotificationRegistry : INotificationRegistry
    {
        private readonly ConcurrentDictionary<Type, string> _contexts = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// A type registered again keeps its first context.
        /// </summary>
        public void Register(Type notificationType, string context) => _contexts.TryAdd(notificationType, context);

        public string GetContext(Type notificationType) => _contexts.TryGetValue(notificationType, out var context) ? context : null;
    }
}
