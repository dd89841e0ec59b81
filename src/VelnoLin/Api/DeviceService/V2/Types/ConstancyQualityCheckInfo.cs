/*
 * Constancy quality check pointing back to its acceptance parent; neither constructor links the
 * opposite side, so callers keep Parent and Children consistent.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V2.Types;

public sealed class ConstancyQualityCheckInfo : QualityCheckInfo
{
	public ConstancyQualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, AcceptanceQualityCheckInfo parent, IReadOnlyCollection<Guid> media)
		: base(guid, creationDate, description, isDeleted, media)
	{
		Parent = parent;
	}

	public AcceptanceQualityCheckInfo Parent { get; set; }
}
