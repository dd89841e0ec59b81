using System;

// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Media
{
	/// <summary>
	///     Image attached to a quality check order; carried over unchanged by the migration.
	/// </summary>
	[Serializable]
	public class ImageContainer
	{
	}
}
