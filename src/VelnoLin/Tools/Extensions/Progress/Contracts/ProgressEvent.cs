using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
	/// <summary>Base event type for progress points on a task.</summary>
	public class ProgressEvent : FenterixEvent<IProgressToken> { }
}
