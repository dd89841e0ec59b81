/*
 * Event type carrying a RemoteControlWindowMessage payload through the Fenterix event mechanism.
 */
using VelnoLin.Tools.Extensions.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Events;

namespace Evvovik.Business.DirectDentalHost.Contracts.XGEvents
{
	public class RemoteControlWindowEvent : FenterixEvent<RemoteControlWindowMessage>
	{
	}
}
