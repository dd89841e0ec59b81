using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using System;

namespace Evvovik.Business.DirectDentalHost
{
    /// <summary>
    /// DTO which holds converted DD to FENTERIX data
    /// </summary>
    public class ConvertedDdToFenterixData : IConvertedDdToFenterixData
    {
        /// <summary>
        /// The media frame data is optional and may stay null; the frame model is not set here and
        /// is only assigned later through its setter.
        /// </summary>
        public ConvertedDdToFenterixData(IMediaBaseModel mediaBaseModel, Guid examGuid, ConvertedMediaFrameData mediaFrameData = null)
        {
            MediaBaseModel = mediaBaseModel;
            ExamGuid = examGuid;
            MediaFrameData = mediaFrameData;
        }

        /// <summary>
        /// Exam guid
        /// </summary>
        public Guid ExamGuid { get; }

        /// <summary>
        /// Media manager model
        /// </summary>
        public IMediaBaseModel MediaBaseModel { get; }

        /// <summary>
        /// Media frame model
        /// </summary>
        public IMediaFrameModel MediaFrameModel { get; set; }

        /// <summary>
        /// Media frame data
        /// </summary>
        public ConvertedMediaFrameData MediaFrameData { get; set; }
    }
}
