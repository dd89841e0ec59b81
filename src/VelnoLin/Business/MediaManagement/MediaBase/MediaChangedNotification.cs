/*
 * Carries the guid of a changed media and the guid of its patient, which may be null. Both are
 * fixed in the constructor and can only be read afterwards.
 */
using System;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public class MediaChangedNotification
    {
        readonly Guid _mediaGuid;
        readonly Guid? _patientGuid;

        public MediaChangedNotification(Guid mediaGuid, Guid? patientGuid)
        {
            _mediaGuid = mediaGuid;
            _patientGuid = patientGuid;
        }

        public Guid MediaGuid
        {
            get
            {
                return _mediaGuid;
            }
        }

        public Guid? PatientGuid
        {
            get
            {
                return _patientGuid;
            }
        }

    }
}
