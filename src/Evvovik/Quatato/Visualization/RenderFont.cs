using System.Windows;
using System.Windows.Media;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Renders text usig the internal application font. The text will not be scaled to fit the current frustum.
  /// For more flexibility, HighLevelFont3D class can be used.
  /// </summary>
  public abstract class RenderFont : RenderEngineResource
  {
	/// <summary>
	/// Together with Size, identifies the font in RenderFontCache.
	/// </summary>
	public Typeface Typeface { get; private set; }

	public int Size { get; private set; }

	/// <summary>
	/// Renders the given text at the specified position using the specified color. The position is specified in
	/// viewport coordinates in pixels, with the origin as the left lower corner of the viewport.
	/// </summary>
	public abstract void RenderText(string text, Point pos, ArgbColor color);

	/// <summary>
	/// Renders the given text at the specified position using the specified color. The position is specified in
	/// viewport coordinates in pixels, with the origin as the left lower corner of the viewport.
	/// </summary>
	public abstract void RenderText(string text, Point pos, ArgbColor color, System.Windows.Media.Media3D.Matrix3D transformation);

	/// <summary>
	/// Typeface and size are fixed for the font's lifetime.
	/// </summary>
	protected RenderFont(Typeface typeface, int size)
	{
	  Typeface = typeface;
	  Size = size;
	}
  }
}
