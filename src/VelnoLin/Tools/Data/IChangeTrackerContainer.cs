using System.Threading.Tasks;
using System.Threading;
using System;

namespace VelnoLin.Tools.Data
{
	/// <summary> A class to keep track of changes to a set of data </summary>
	/// <typeparam name="T"> Type of the tracked data </typeparam>
    public interface IChangeTrackerContainer
    {
	    /// <summary>
	    /// True while the tracked value differs from what was last applied or cleared.
	    /// </summary>
	    bool IsChanged { get; }

		void Clear();
	}

	/// <summary>
	/// Typed tracker: Set records a value, and the Apply methods run only when IsChanged is true.
	/// </summary>
	public interface IChangeTrackerContainer<T> : IChangeTrackerContainer
	{
		T Get();
		Task<T> GetAsync(CancellationToken cancellationToken = default);
		void Set(T value);

		/// <summary>
		/// The action receives the current value and is meant to run only when a change is pending.
		/// </summary>
		void ApplyWhenChanged(Action<T> applyAction);

		Task ApplyWhenChangedAsync(Func<T, Task> applyAction);

	}
}
