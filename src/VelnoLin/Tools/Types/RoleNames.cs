/*
 * Lists four user roles, each tagged with a StringValue attribute whose text equals the member's
 * name.
 */
using LazyProductions.StrongType;

namespace VelnoLin.Tools.Types
{
	public enum RoleNames
	{
		[StringValue("Doctor")]			Doctor,
		[StringValue("DentalAssistant")]	DentalAssistant,
		[StringValue("RadiologyTech")]	RadiologyTech,
		[StringValue("Administrator")]	Administrator
	}
}
