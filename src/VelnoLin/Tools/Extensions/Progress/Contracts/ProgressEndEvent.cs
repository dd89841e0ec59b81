using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
	/// <summary>Base event type for ending a task.</summary>
	public class ProgressEndEvent : FenterixEvent<IProgressToken> { }
}
