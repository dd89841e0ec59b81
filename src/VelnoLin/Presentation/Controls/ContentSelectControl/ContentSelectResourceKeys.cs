/*
 * Holds the resource key for the content-select control's image template.
 */
using System.Windows;

namespace VelnoLin.Presentation.Controls.ContentSelectControl
{
	public static class ContentSelectResourceKeys
	{
		#region Public fields

		/// <summary>
		/// The identity of the key is a fresh object, so only this field reference matches it.
		/// </summary>
		public static readonly ComponentResourceKey ImageTemplateKey = new ComponentResourceKey (typeof (ContentSelectResourceKeys), new object ());
		#endregion
	}
}
