/*
 * Holds an icon resource key, an icon brush resource key and a display name. All three are set
 * once in the constructor, and their private setters keep them read-only outside the class.
 */
namespace VelnoLin.Tools.Extensions.Media
{
    public class UiDescriptionSet
    {
        public UiDescriptionSet(string iconResourceKey, string iconBrushResourceKey, string displayName)
        {
            IconResourceKey         = iconResourceKey;
            IconBrushResourceKey    = iconBrushResourceKey;
            DisplayName             = displayName;
        }

        public string IconBrushResourceKey      { get; private set; }
        public string IconResourceKey           { get; private set; }
        public string DisplayName               { get; private set; }
    }
}
