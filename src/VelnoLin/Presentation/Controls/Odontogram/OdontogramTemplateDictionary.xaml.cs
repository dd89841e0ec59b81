/*
 * Static keys for the odontogram's shared resources: a brush per tooth for teeth 11–18 and 41–48,
 * four item templates by chart position, two styles, two converters and a template selector. Each
 * key is a ComponentResourceKey whose type is SharedResources and whose id is a fresh object. No
 * two keys are equal, so markup must refer to these fields rather than build an equal key of its
 * own.
 */
using System;
using System.Windows;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	public static class SharedResources
	{
		#region Public fields

		/// <summary>
		/// Brush keys exist only for teeth 11–18 and 41–48; no other tooth number has a field here.
		/// </summary>
		public static readonly System.Windows.ComponentResourceKey Tooth11BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth12BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth13BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth14BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth15BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth16BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth17BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth18BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth41BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth42BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth43BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth44BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth45BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth46BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth47BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey Tooth48BrushKey = new ComponentResourceKey(typeof(SharedResources), new Object());

		/// <summary>
		/// One item template key per chart corner: left or right, top or bottom.
		/// </summary>
		public static readonly System.Windows.ComponentResourceKey OdontogramLeftTopItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey OdontogramLeftBottomItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey OdontogramRightTopItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey OdontogramRightBottomItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new Object());

		/// <summary>
		/// Keys for the toggle-button style and the item container style.
		/// </summary>
		public static readonly System.Windows.ComponentResourceKey OdontogramToggleButtonStyleKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey OdontogramItemContainerStyleKey = new ComponentResourceKey(typeof(SharedResources), new Object());

		/// <summary>
		/// Keys for the boolean inverter, the region-to-brush converter and the region template
		/// selector.
		/// </summary>
		public static readonly System.Windows.ComponentResourceKey InvertBooleanConverterKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey AnatomicRegionToBrushConverterKey = new ComponentResourceKey(typeof(SharedResources), new Object());
		public static readonly System.Windows.ComponentResourceKey AnatomicRegionTemplateSelectorKey = new ComponentResourceKey(typeof(SharedResources), new Object());

		#endregion
	}
}
