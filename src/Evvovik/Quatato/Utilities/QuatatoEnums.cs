/*
 * Declares two plain enums: exclusive texture filter modes, and nine positions listed row by row
 * from top-left to bottom-right.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Evvovik.Quatato.Utilities {
	
	/// <summary>
	/// Members are exclusive filter modes, not combinable bits.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "The Evvovik.Quatato.Core.XNA.Diagnostic assembly is not CLS compliant.")]
	public enum TextureFilterType {
		None,
		Point,
		Linear
	}
} // Evvovik.Quatato.Utilities

namespace Evvovik.Quatato.Utilities {
	/// <summary>
	/// Values run 0 to 8 across a 3x3 grid, so value / 3 gives the row and value % 3 the column;
	/// for example, Center = 4 gives row 1, column 1.
	/// </summary>
	public enum CornerPosition {
		TopLeft,
		TopCenter,
		TopRight,
		CenterLeft,
		Center,
		CenterRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
}
