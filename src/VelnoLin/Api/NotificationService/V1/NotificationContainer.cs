/*
 * Data contract wrapping an array of NotificationInfo entries as its one serialized member.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Api.NotificationService.V1
{
	[DataContract]
	public class NotificationContainer
	{
		[DataMember]
		public NotificationInfo[] Notifications
		{
			get;
			set;
		}
	}
}
