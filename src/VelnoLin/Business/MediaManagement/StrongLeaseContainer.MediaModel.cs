using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Class for containing a media-item till its no longer used and the lease will timeout
    /// </summary>
    internal class StrongLeaseContainer
    {
        private DateTime _timeStamp;
        private IMediaBaseModel _mediaBaseModel;

        /// <summary>
        /// The time stamp is stored as given; the lease check that reads it lives with the owner of
        /// this container.
        /// </summary>
        internal StrongLeaseContainer(DateTime timeStamp, IMediaBaseModel mediaBaseModel)
        {
            _mediaBaseModel = mediaBaseModel;
            _timeStamp = timeStamp;
        }

        internal DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        /// <summary>
        /// The container keeps a strong reference, so the item stays alive as long as the container
        /// does.
        /// </summary>
        internal IMediaBaseModel MediaBaseModel
        {
            get { return _mediaBaseModel; }
        }

    }
}
