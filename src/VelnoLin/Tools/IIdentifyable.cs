using System;

namespace VelnoLin.Tools
{
	/// <summary> An object that has an associated global id </summary>
	public interface IIdentifyable
	{
		/// <summary>
		/// Global id that lets an object be found again, for example through GetItemByGuidAsync.
		/// </summary>
		Guid Guid { get; }
	}
}
