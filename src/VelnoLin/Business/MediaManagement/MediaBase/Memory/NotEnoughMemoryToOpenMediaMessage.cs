/*
 * Confirmation message carrying the resource text for not having enough memory to open media.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
	public class NotEnoughMemoryToOpenMediaMessage : ConfirmMessage
	{
		public NotEnoughMemoryToOpenMediaMessage()
			: base(BasicResources.NotEnoughMemoryToOpenMedia)
		{
		}
	}
}
