namespace VelnoLin.Tools.Types
{
	public enum Alignment2D
	{
		/// <summary>
		/// Undefined is zero, so it is the value of an unset field.
		/// </summary>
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

		Stretch,

		/// <summary>
		/// Other names of the members that callers use.
		/// </summary>
		MiddleLeft = CenterLeft,
		MiddleCenter = CenterCenter,
		MiddleRight = CenterRight,
		Top = TopCenter,
		Bottom = BottomCenter,
		Left = CenterLeft,
		Right = CenterRight,
		Center = CenterCenter,
		BotLeft = BottomLeft,
		BotRight = BottomRight
	}
}
