using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Callbacks receive the media model whose total dose area product changed.
    /// </summary>
    public interface IMediaDapChangedObserverRegistrar
    {
        /// <summary>
        /// Registers method as callback for notification that the total dosisareaproduct has changed.
        /// </summary>
        void RegisterForDosisAreaProductChanges(Action<IMediaBaseModel> callbackAction);
    }
}
