/*
 * Lists the states a registered device can report; StringEnumConverter makes Newtonsoft.Json write
 * each state by its name, such as "inProgress", rather than its number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Data.Dto.DeviceRegistration
{
	/// <summary>
	/// Data object for device state
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	[DataContract]
	public enum DeviceState
	{
		[EnumMember] available,
		[EnumMember] error,
		[EnumMember] inProgress,
		[EnumMember] rescue,
		[EnumMember] unavailable
	}
}
