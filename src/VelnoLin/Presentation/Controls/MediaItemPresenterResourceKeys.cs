/*
 * Supplies two component resource keys for converter resources. Each key is made distinct by its
 * own new object.
 */
using System.Windows;

namespace VelnoLin.Presentation.Controls
{
    public static class MediaItemPresenterResourceKeys
    {
        public static readonly ComponentResourceKey BooleanToVisibilityConverterKey = new ComponentResourceKey(typeof(MediaItemPresenterResourceKeys), new object());
        public static readonly ComponentResourceKey BooleanToVisibilityHiddenConverterKey = new ComponentResourceKey(typeof(MediaItemPresenterResourceKeys), new object());
    }
}
