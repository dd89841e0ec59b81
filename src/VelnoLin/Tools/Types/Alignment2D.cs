/*
 * Lists nine grid positions plus Stretch, with Undefined first and therefore equal to zero.
 */
namespace VelnoLin.Tools.Types
{
	public enum Alignment2D
	{
		Undefined,

		TopLeft,
		TopCenter,
		TopRight,

		CenterLeft,
		CenterCenter,
		CenterRight,

		BottomLeft,
		BottomCenter,
		BottomRight,

		Stretch
	}
}
