/*
 * Wraps an Action<object> so its target is held only weakly; Handler rebinds the stored method to
 * the target on each call and does nothing once the target has been collected.
 */
using System;
using System.Reflection;

namespace VelnoLin.Tools.Weak
{
    public class WeakObjectParamMulticastDelegate
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakObjectParamMulticastDelegate(Action<object> callback)
        {
            _method = callback.Method;
            // Passing true keeps tracking the target through finalization.
            _targetReference = new WeakReference(callback.Target, true);
        }

        public void Handler(object e)
        {
            var target = _targetReference.Target;

            if (target != null || _method.IsStatic)
            {
                var action = (Action<object>)Delegate.CreateDelegate(typeof(Action<object>), target, _method, true);

                if (action == null) return;

                action(e);
            }
        }
    }
}
