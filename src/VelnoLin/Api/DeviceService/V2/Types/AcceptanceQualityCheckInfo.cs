/*
 * Acceptance quality check carrying the shared check fields plus the hardware set it applies to
 * and its child constancy checks.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V2.Types;

public sealed class AcceptanceQualityCheckInfo : QualityCheckInfo
{
	public AcceptanceQualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, HardwareSetInfo hardwareSet, IReadOnlyCollection<ConstancyQualityCheckInfo> children, IReadOnlyCollection<Guid> media)
		: base(guid, creationDate, description, isDeleted, media)
	{
		HardwareSet = hardwareSet;
		// The read-only collection is stored as given and exposed afterward as a settable
		// sequence.
		Children = children;
	}

	public HardwareSetInfo HardwareSet { get; set; }

	public IEnumerable<ConstancyQualityCheckInfo> Children { get; set; }
}
