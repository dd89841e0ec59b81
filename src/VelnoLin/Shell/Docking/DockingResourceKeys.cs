/*
 * Supplies the keys under which the docking shell's templates, item panels, converters and brushes
 * are stored in and looked up from resource dictionaries. Each key is created once, when the type
 * is first used, and is then shared by every lookup.
 */
using System.Windows;

namespace VelnoLin.Shell.Docking
{
    /// <summary>
    /// Being abstract, it is never instantiated and only groups static keys.
    /// </summary>
    public abstract class DockingResourceKeys
    {
        /// <summary>
        /// The ResourceId is a fresh object, which is equal only to itself, so each key differs
        /// from every other key. A resource is found only through this exact static field, for
        /// example via x:Static in XAML. The owner type ties each key to this assembly's theme
        /// resources.
        /// </summary>
        public static readonly ComponentResourceKey AutoHideViewTemplateKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey HeaderTemplateKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey BottomDockHeaderTemplateKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey BooleanToVisibilityConverterKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey BooleanToVisibilityHiddenConverterKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey VerticalItemsPanelTemplateKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey HorizontalItemsPanelTemplateKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey IndicatorMarginConverterKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey MaxDockedItemSizeConverterKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        /// <summary>
        /// The brush keys follow the same pattern, so each brush must be registered under its own
        /// field.
        /// </summary>
        public static readonly ComponentResourceKey DockHostItemBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey DockHostItemStrokeBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey FloatingWindowBackgroundBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey BaseTextBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey DockHostItemShadowBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
        public static readonly ComponentResourceKey FloatingPanelStrokeBrushKey = new ComponentResourceKey(typeof(DockingResourceKeys), new object());
    }
}
