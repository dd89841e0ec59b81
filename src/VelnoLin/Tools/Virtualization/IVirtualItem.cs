/*
 * Describes an item at an Index that raises change notifications. It exposes its Value both
 * untyped and typed, plus Register, Deregister and NotifyUpdate.
 */
using System.ComponentModel;

namespace VelnoLin.Tools.Virtualization
{
	public interface IVirtualItem : INotifyPropertyChanged
	{
		int Index { get; }

		object Value { get; }

		void NotifyUpdate();

		void Register();

		void Deregister();
	}

	public interface IVirtualItem<out T> : IVirtualItem
	{
		new T Value { get; }
	}
}
