/*
 * Enumerates four entity kinds: patient, media base, media frame and order.
 */
namespace VelnoLin.Tools
{
	public enum ReferencedType
	{
		Patient,
		MediaBase,
		MediaFrame,
		Order,
	};
}
