using System.Windows;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.TextRendering
{
    /// <summary>
    /// Text item of an annotation: the text, its alignment and the point it is anchored at.
    /// </summary>
    public sealed class TextAnnotationItem
    {
        public TextAnnotationItem(string text, Alignment2D textAlignment, Point anchor)
        {
            Text = text;
            TextAlignment = textAlignment;
            Anchor = anchor;
        }

        public string Text { get; set; }

        public Alignment2D TextAlignment { get; set; }

        public Point Anchor { get; set; }
    }
}
