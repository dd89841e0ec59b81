/*
 * A 3D timeline label that shows text, keeps a paired mirror label in step with it, and fits a
 * flat text quad to the size of the text. Setting Text measures the string and rebuilds the quad's
 * four corner positions before the label text is assigned. Depth and brush colour are written to
 * both this label and its mirror, so the mirror follows every change made through PositionZ or
 * SetBrushColor.
 */
using System.Linq;
using System.Windows.Media;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Interaction logic for AbsoluteDateTimelineLabel.xaml
    /// </summary>
    public partial class AbsoluteDateTimelineLabel : TimelineLabel
    {
        private readonly AbsoluteDateMirrorTimelineLabel _mirrorLabel;

        public AbsoluteDateTimelineLabel()
        {
            InitializeComponent();
            _mirrorLabel = new AbsoluteDateMirrorTimelineLabel();
        }

        public AbsoluteDateMirrorTimelineLabel MirrorLabel { get { return _mirrorLabel; } }

        public override string Text
        {
            get { return Label.Text; }
            set
            {
                // A null or empty text skips the reshaping, so the quad keeps the geometry of the
                // previous text.
                if (!string.IsNullOrEmpty(value))
                    FormatDrawingContext(value);
                Label.Text = value;
            }
        }

        public override double PositionZ
        {
            get { return TranslateTransform.OffsetZ; }
            set
            {
                TranslateTransform.OffsetZ = value;
                // The mirror shares the same depth so that it stays aligned with this label.
                _mirrorLabel.TranslateTransformation.OffsetZ = value;
            }
        }

        protected override void SetBrushColor(Color color)
        {
            TextBrush.Color = color;
            LineBrush.Color = color;
            _mirrorLabel.LineMirrorBrush.GradientStops.First().Color = color;
            // The mirror gradient runs from the full colour to the same RGB with alpha 0, so the
            // mirrored line fades out.
            _mirrorLabel.LineMirrorBrush.GradientStops.Last().Color = new Color { A = 0, R = color.R, G = color.G, B = color.B };
            BaseLineBrush.Color = color;
        }

        private void FormatDrawingContext(string text)
        {
            var textSize = MeasureText(text);

            // Clearing first keeps the geometry at exactly four positions on every text change.
            TextGeometry.Positions.Clear();
            // Example: a text 20 wide and 2 high gives textStartPoint 8.43 and lowerPointOffset
            // 1.75.
            var lowerPointOffset = 3.75 - textSize.Height;
            var textStartPoint = -11.57 + textSize.Width;
            // The corners go start/lower, start/top, fixed left/top, fixed left/lower: a rectangle
            // anchored at x -11.57 and y 3.75 that grows by the text width and drops by the text
            // height.
            TextGeometry.Positions.Add(new System.Windows.Media.Media3D.Point3D(textStartPoint, lowerPointOffset, 0));
            TextGeometry.Positions.Add(new System.Windows.Media.Media3D.Point3D(textStartPoint, 3.75, 0));
            TextGeometry.Positions.Add(new System.Windows.Media.Media3D.Point3D(-11.57, 3.75, 0));
            TextGeometry.Positions.Add(new System.Windows.Media.Media3D.Point3D(-11.57, lowerPointOffset, 0));
        }
    }
}
