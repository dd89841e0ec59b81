/*
 * Numbers anatomic regions so that each tooth member's value equals its two-digit name. For
 * example, Tooth11 is 11 and the implicit increments carry on through Tooth18 at 18. Broader
 * regions start at 100.
 */
namespace VelnoLin.Tools.Types
{
	public enum AnatomicRegionName
	{
		Tooth11 = 11, Tooth12, Tooth13, Tooth14, Tooth15, Tooth16, Tooth17, Tooth18,
		Tooth21 = 21, Tooth22, Tooth23, Tooth24, Tooth25, Tooth26, Tooth27, Tooth28,
		Tooth31 = 31, Tooth32, Tooth33, Tooth34, Tooth35, Tooth36, Tooth37, Tooth38,
		Tooth41 = 41, Tooth42, Tooth43, Tooth44, Tooth45, Tooth46, Tooth47, Tooth48,
		/// <summary>
		/// Groups 5 to 8 have only five members, so each of them ends at 5; for example, Tooth55 is
		/// 55.
		/// </summary>
		Tooth51 = 51, Tooth52, Tooth53, Tooth54, Tooth55,
		Tooth61 = 61, Tooth62, Tooth63, Tooth64, Tooth65,
		Tooth71 = 71, Tooth72, Tooth73, Tooth74, Tooth75,
		Tooth81 = 81, Tooth82, Tooth83, Tooth84, Tooth85,

		/// <summary>
		/// Explicit values from 100 up stay clear of the tooth values, whose highest is Tooth85 at
		/// 85.
		/// </summary>
		Mandible = 100,
		Maxilla = 101,
		Head = 102,

		UpperMolar = 103,
		LowerMolar = 104,
		Molar = 105,
		LeftMolar = 106,
		RightMolar = 107,

		UpperPremolar = 108,
		LowerPremolar = 109,
		Premolar = 110,
		LeftPremolar = 111,
		RightPremolar = 112,

		UpperCanine = 113,
		LowerCanine = 114,
		Canine = 115,
		LeftCanine = 116,
		RightCanine = 117,

		UpperIncisor = 118,
		LowerIncisor = 119,
		Incisor = 120,
		LeftIncisor = 121,
		RightIncisor = 122,

		Hand = 123,
		ParanasalSinuses = 124,
		Deciduous = 125,

		MandibularJoints = 126,
		RightMandibularJoint = 127,
		LeftMandibularJoint = 128,
	}
}
