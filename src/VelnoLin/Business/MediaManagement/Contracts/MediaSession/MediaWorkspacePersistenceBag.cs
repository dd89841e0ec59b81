/*
 * Groups a workspace DTO, its metadata and the persistence bags of its frames for storage; Guid is
 * read from the DTO, and the frame list is kept by reference as passed.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
	public class MediaWorkspacePersistenceBag
	{
		public MediaWorkspacePersistenceBag(MediaWorkspaceDto dto, MetaObject workspaceMetadata, IList<MediaFramePersistenceBag> frames)
		{
			Guid = dto.Guid;
			Dto = dto;
			Metadata = workspaceMetadata;
			Frames = frames;
		}

		public Guid Guid { get; private set; }
		public MediaWorkspaceDto Dto { get; private set; }
		public MetaObject Metadata { get; private set; }
		public IList<MediaFramePersistenceBag> Frames { get; private set; }
	}
}
