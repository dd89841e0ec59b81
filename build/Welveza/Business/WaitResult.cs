/*
 * Pairs a signal source with an optional event handle for the proxy.
 */
using System.Threading;

namespace WELVEZA.Business
{
	internal class WaitResult
	{
		#region Properties

		internal SignalSource SignalSource { get; set; }
		internal EventWaitHandle? EventHandleForWelvezaProxy { get; set; }

		#endregion
	}
}
