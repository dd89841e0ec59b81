using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
	/// <summary>Base event type for starting a task.</summary>
	public class ProgressStartEvent : FenterixEvent<IProgressToken> { }
}
