/*
 * Event arguments carrying a rendered preview image as a BitmapSource, set once in the constructor
 * and read-only afterwards.
 */
using System;
using System.Windows.Media.Imaging;

namespace Evvovik.Quatato.Visualization
{
  public class PreviewRenderedEventArgs : EventArgs
  {
	private readonly BitmapSource _preview;

	public PreviewRenderedEventArgs(BitmapSource preview)
	{
	  _preview = preview;
	}

	public BitmapSource Preview
	{
	  get { return _preview; }
	}
  }
}
