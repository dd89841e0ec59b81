using System;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// Weak event handler for plain <see cref="EventHandler"/> events: the event source holds this wrapper's
    /// delegate, so the subscriber stays collectable; once it is collected, events are ignored.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public sealed class WeakEventHandler
    {
        private readonly WeakReference _targetReference;
        private readonly System.Reflection.MethodInfo _method;

        public WeakEventHandler(EventHandler callback)
        {
            _method = callback.Method;
            _targetReference = new WeakReference(callback.Target, true);
        }

        public static implicit operator EventHandler(WeakEventHandler weakEventHandler)
        {
            return weakEventHandler.Handler;
        }

        /// <summary>
        /// Invokes the actual handler, unless its target has been collected.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void Handler(object sender, EventArgs e)
        {
            var target = _targetReference.Target;
            if (target == null && !_method.IsStatic)
            {
                return;
            }

            if (Delegate.CreateDelegate(typeof(Action<object, EventArgs>), target, _method, true) is Action<object, EventArgs> callback)
            {
                callback(sender, e);
            }
        }
    }
}
