/*
 * Produces objects from a factory, caching the first result when built as a singleton and
 * otherwise calling the factory on every GetValue. Dispose marks the scope unusable, after which
 * GetValue throws, and disposes the cached object if it implements IDisposable. A repeated Dispose
 * does nothing.
 */
using System;

namespace VelnoLin.Tools.Extensions.Container
{
    internal class FactoryScope
    {
        private readonly Func<object> _factory;
        private readonly bool _isSingleton;
        private object _singleton;
        private bool _isDisposed;

        public FactoryScope(Func<object> factory, bool isSingleton)
        {
            _factory = factory;
            _isSingleton = isSingleton;
        }

        public object GetValue()
        {
            if (_isDisposed)
            {
                throw new Exception("The factory lifetime manager is disposed.");
            }

            // A null factory result is never cached, so a singleton whose factory returns null
            // runs the factory again on each call.
            if (_singleton != null)
            {
                return _singleton;
            }

            var result = _factory();

            if (_isSingleton)
            {
                _singleton = result;
            }

            return result;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (_singleton is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
