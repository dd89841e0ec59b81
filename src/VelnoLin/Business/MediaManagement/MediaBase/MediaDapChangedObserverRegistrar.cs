/*
 * Keeps the callbacks registered through the public interface in a list and exposes that same list
 * internally, so code in this assembly can read or invoke the observers.
 */
namespace VelnoLin.Business.MediaManagement.MediaBase
{
    using System;
    using System.Collections.Generic;
    using Contracts.MediaBase;

    public class MediaDapChangedObserverRegistrar : IMediaDapChangedObserverRegistrar
    {
        public void RegisterForDosisAreaProductChanges(Action<IMediaBaseModel> callbackAction)
        {
            // Null or repeated callbacks are added as they are, and the list keeps registration
            // order.
            _callbackActions.Add(callbackAction);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so it reflects later registrations and edits
        /// made through it.
        /// </summary>
        internal List<Action<IMediaBaseModel>> ObserverCallbackActions => _callbackActions;

        private readonly List<Action<IMediaBaseModel>> _callbackActions = new List<Action<IMediaBaseModel>>();
    }
}
