/*
 * Holds one exam's converted media: the exam id and base model are read-only, while the resulting
 * frame model and frame data are settable.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
	public interface IConvertedDdToFenterixData
	{
		Guid ExamGuid { get; }
		IMediaBaseModel MediaBaseModel { get; }
		IMediaFrameModel MediaFrameModel { get; set; }
		ConvertedMediaFrameData MediaFrameData { get; set; }
	}
}
