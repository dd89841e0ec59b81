/*
 * Chooses whether a split button shows text, an image, or both.
 */
namespace VelnoLin.Presentation.Controls
{
    public enum SplitButtonDisplayStyle
    {
        Text,
        Image,
        TextAndImage,
    }
}
