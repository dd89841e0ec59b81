/*
 * Keeps two ordered callback lists, one for created and one for destroyed instances, and on each
 * notification invokes every callback in its list in registration order. Each callback gets its
 * own FenterixInterceptionInfo wrapping the instance. Callbacks are added through the Add methods,
 * and FenterixInterceptionBuilderStrategy triggers the notifications through OnInstanceCreated and
 * OnInstanceDestroyed.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Container.Interception
{
    internal class FenterixContainerInterceptor
    {
        #region Private members

        private readonly List<Action<FenterixInterceptionInfo>> _creationHandler;

        private readonly List<Action<FenterixInterceptionInfo>> _destructionHandler;

        #endregion Private members

        #region Constructor

        public FenterixContainerInterceptor()
        {
            _creationHandler = new List<Action<FenterixInterceptionInfo>>();

            _destructionHandler = new List<Action<FenterixInterceptionInfo>>();
        }

        #endregion Constructor

        #region Public methods

        public void AddCreatedHandler(Action<FenterixInterceptionInfo> handler)
        {
            // Duplicates are not filtered, so adding the same handler twice makes it run twice per
            // notification.
            _creationHandler.Add(handler);
        }

        public void AddDestroyedHandler(Action<FenterixInterceptionInfo> handler)
        {
            _destructionHandler.Add(handler);
        }

        public void OnInstanceCreated(object instance)
        {
            // Each handler gets a new info object; an exception from one handler stops the
            // handlers after it, since ForEach does not catch.
            _creationHandler.ForEach(action => { action.Invoke(new FenterixInterceptionInfo(instance)); });
        }

        public void OnInstanceDestroyed(object instance)
        {
            _destructionHandler.ForEach(action => { action.Invoke(new FenterixInterceptionInfo(instance)); });
        }

        #endregion Public methods
    }
}
