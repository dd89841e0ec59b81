/*
 * Data contract carrying one notification as a single serialized string member.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Api.NotificationService.V1
{
	[DataContract]
	public class NotificationInfo
	{
		[DataMember]
		public string InnerNotification
		{
			get;
			set;
		}
	}
}
