using System;

// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Media
{
	/// <summary>
	///     Left/right marking of an image. Unknown is the value of an image without one, which
	///     XmlSerializer writes by name.
	/// </summary>
	[Serializable]
	public enum LeftRightDescriptionType
	{
		Unknown
	}
}
