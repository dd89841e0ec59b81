using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The preview image of a medium was created or changed (told by the preview image cache
    /// controller).
    /// </summary>
    public class PreviewImageChangedEvent : SelectiveEvent<PreviewImageChangedArgs>
    {
    }

    /// <summary>
    /// A medium without a patient is related to none (null), so only handlers of all events get it.
    /// </summary>
    public class PreviewImageChangedArgs : EventArgs, ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public PreviewImageChangedArgs(Guid? patientGuid, Guid mediaGuid, string previewFilePath, bool isCreated, SelectiveEventTrigger eventTrigger)
        {
            PatientGuid = patientGuid;
            MediaGuid = mediaGuid;
            PreviewFilePath = previewFilePath;
            IsCreated = isCreated;
            _eventTrigger = eventTrigger;
        }

        public Guid? PatientGuid { get; }

        public Guid MediaGuid { get; }

        public string PreviewFilePath { get; }

        /// <summary>
        /// True for a newly created preview, false for a changed one.
        /// </summary>
        public bool IsCreated { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid.HasValue ? PatientGuid.Value == patientGuid : (bool?)null;
        }
    }
}
