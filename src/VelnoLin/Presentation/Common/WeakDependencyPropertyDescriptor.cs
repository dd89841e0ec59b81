using System;
using System.ComponentModel;
using System.Windows;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// Watches one dependency property of one object for value changes. The object is held weakly,
    /// so a hook that is never disposed does not keep it alive; <see cref="Dispose"/> removes the
    /// handler again.
    /// </summary>
    public sealed class WeakDependencyPropertyDescriptor : IDisposable
    {
        private readonly WeakReference _target;
        private readonly DependencyPropertyDescriptor _descriptor;
        private EventHandler _handler;

        public WeakDependencyPropertyDescriptor(DependencyObject target, DependencyProperty property)
        {
            _target = new WeakReference(target);
            _descriptor = DependencyPropertyDescriptor.FromProperty(property, target.GetType());
        }

        /// <summary>
        /// Calls <paramref name="handler"/> whenever the property's value changes, until disposed.
        /// </summary>
        public WeakDependencyPropertyDescriptor AddValueChanged(EventHandler handler)
        {
            var target = _target.Target;
            if (target != null)
            {
                _handler += handler;
                _descriptor.AddValueChanged(target, handler);
            }

            return this;
        }

        public void Dispose()
        {
            var target = _target.Target;
            if (target != null && _handler != null)
            {
                foreach (EventHandler handler in _handler.GetInvocationList())
                    _descriptor.RemoveValueChanged(target, handler);
            }

            _handler = null;
        }
    }
}
