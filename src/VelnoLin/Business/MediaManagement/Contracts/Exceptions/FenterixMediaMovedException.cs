/*
 * Plain System.Exception, not a FenterixBaseException, that only records the affected
 * IMediaBaseModel; it sets no message and has no serialization support.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixMediaMovedException : Exception
    {
        public FenterixMediaMovedException(IMediaBaseModel mediaBaseModel)
        {
            MediaBaseModel = mediaBaseModel;
        }

        public IMediaBaseModel MediaBaseModel { get; private set; }
    }
}
