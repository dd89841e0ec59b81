/*
 * Abstract base holding the identity, creation date, description, media ids and deletion flag
 * shared by acceptance and constancy checks.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V2.Types;

public abstract class QualityCheckInfo
{
	/// <summary>
	/// Internal, so only this assembly can derive check types.
	/// </summary>
	internal QualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, IReadOnlyCollection<Guid> media)
	{
		Guid = guid;
		CreationDate = creationDate;
		Description = description;
		IsDeleted = isDeleted;
		Media = media;
	}

	public Guid Guid { get; set; }

	public DateTime CreationDate { get; set; }

	public string Description { get; set; }

	public IEnumerable<Guid> Media { get; set; }

	public bool IsDeleted { get; set; }
}
