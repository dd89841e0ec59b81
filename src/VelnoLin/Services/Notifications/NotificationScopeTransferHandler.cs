using System;
using System.Linq;
using System.Text;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.ExecutionContextTransfer;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Carries the current <see cref="NotificationScope"/> (its selection and types) to another
    /// execution context, e.g. from a client to the service that it calls, so that the notifications
    /// published there are limited alike.
    /// </summary>
    public class NotificationScopeTransferHandler : IExecutionContextTransferHandler
    {
        public string Identifier => nameof(NotificationScope);

        public bool TryGet(out byte[] data)
        {
            var scope = NotificationScope.Current;
            data = scope == null
                ? null
                : Encoding.UTF8.GetBytes(string.Join("\n", new[] { scope.Selection.ToString() }.Concat(scope.NotificationTypes.Select(type => type.AssemblyQualifiedName))));
            return data != null;
        }

        /// <summary>
        /// Opens the transferred scope; a type that is not known here is left out.
        /// </summary>
        public void Set(byte[] data)
        {
            var lines = Encoding.UTF8.GetString(data).Split('\n');
            var selection = (NotificationScopeSelection)Enum.Parse(typeof(NotificationScopeSelection), lines[0]);
            var types = lines.Skip(1).Select(name => Type.GetType(name, false)).Where(type => type != null).ToArray();
            NotificationScope.Current = null;
            new NotificationScope(selection, types);
        }

        public void Clear() => NotificationScope.Current = null;
    }
}
