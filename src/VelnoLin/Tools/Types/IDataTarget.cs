using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
	/// <summary>
	/// Lets a drop target refuse items before Add is called.
	/// </summary>
	public interface IDataTargetBase<in TItem>
	{
		/// <summary>
		/// Should be checked before Add; a false result means the drop is refused.
		/// </summary>
		bool CanAdd(System.Collections.Generic.IEnumerable<TItem> items);
	}

	/// <summary> A data target for which data may be dropped onto </summary>
	public interface IDataTarget<in TItem> : IDataTargetBase<TItem>
	{
		/// <summary> Adds data to the data target </summary>
		/// <param name="items"> Enumerable of items to add </param>
		void Add(IEnumerable<TItem> items);
	}
}
