/*
 * A read-only message that names a media by guid and the kind of change made to its information.
 */
using System;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public class MediaInfoChangedNotification
    {
        readonly Guid _mediaGuid;
        readonly MediaInfoChangeType _typeOfChange;

        public Guid MediaGuid
        {
            get
            {
                return _mediaGuid;
            }
        }

        public MediaInfoChangeType TypeOfChange
        {
            get
            {
                return _typeOfChange;
            }
        }
    }
}
