/*
 * Holds a list of callbacks and, on Publish, invokes each one with the affected media in
 * subscription order. A callback subscribed twice runs twice, and callbacks cannot be removed.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public class AnatomicRegionsChangedObserver
    {
        private readonly List<Action<IMediaBaseModel>> _callbacks = new List<Action<IMediaBaseModel>>();

        public void Subscribe(Action<IMediaBaseModel> callback)
        {
            _callbacks.Add(callback);
        }

        public void Publish(IMediaBaseModel affectedMedia)
        {
            // An exception thrown by one callback stops the callbacks after it.
            _callbacks.ForEach(it => it.Invoke(affectedMedia));
        }
    }
}
