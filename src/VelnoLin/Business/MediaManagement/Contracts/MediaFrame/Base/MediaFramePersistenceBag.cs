/*
 * Pairs a frame's stored DTO with its metadata for persistence; Guid is read from the DTO in the
 * constructor, so a null DTO throws there.
 */
using System;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
	public class MediaFramePersistenceBag
	{
		public MediaFramePersistenceBag(MediaFrameDto dto, MetaObject frameMetadata)
		{
			Guid = dto.Guid;
			Dto = dto;
			Metadata = frameMetadata;
		}

		public Guid Guid { get; private set; }
		public MediaFrameDto Dto { get; private set; }
		public MetaObject Metadata { get; private set; }
	}
}
