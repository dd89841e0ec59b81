using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
	/// <summary>
	/// Interaction logic for RelativeDateTimelineLabel.xaml
	/// </summary>
	public partial class RelativeDateTimelineLabel 
	{
		private readonly RelativeDateMirrorTimelineLabel _mirrorLabel;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="RelativeDateTimelineLabel"/> class.
		/// </summary>
		public RelativeDateTimelineLabel()
		{
			InitializeComponent();

			// The mirror is owned here; PositionZ and SetBrushColor keep it in step with this
			// label.
			_mirrorLabel = new RelativeDateMirrorTimelineLabel();
		}

		/// <summary>
		/// Gets the mirror label.
		/// </summary>
		/// <value>
		/// The mirror label.
		/// </value>
		public RelativeDateMirrorTimelineLabel MirrorLabel
		{
			get
			{
				return _mirrorLabel;
			}
		}

		/// <summary>
		/// Gets or sets the label text.
		/// </summary>
		/// <value>
		/// The text.
		/// </value>
		public override string Text
		{
			get { return Label.Text; }
			set
			{
				// For empty or null text the text quad keeps its previous geometry.
				if (!string.IsNullOrEmpty(value))
				{
					FormatDrawingContext(value);
				}
				Label.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the position z.
		/// </summary>
		/// <value>
		/// The position z.
		/// </value>
		public override double PositionZ
		{
			get
			{
				return TranslateTransformation.OffsetZ;
			}
			set
			{
				TranslateTransformation.OffsetZ = value;
				// The mirror gets the same Z so it stays under the label.
				_mirrorLabel.TranslateTransformation.OffsetZ = value;
			}
		}

		/// <summary>
		/// Sets the color of the brush.
		/// </summary>
		/// <param name="color">The color.</param>
		protected override void SetBrushColor(Color color)
		{
			TextBrush.Color = color;

			LineBrush.Color = color;
			_mirrorLabel.LineMirrorBrush.GradientStops.First().Color = color;
			// The end stop keeps the hue with alpha 0, so the mirrored line fades out rather than
			// turning to another colour.
			_mirrorLabel.LineMirrorBrush.GradientStops.Last().Color = new Color() { A = 0, R = color.R, G = color.G, B = color.B };
		}

		#region private methods

		/// <summary>
		/// Rebuilds the text quad so its right edge sits at the line's x = 11.57 and its top at
		/// 3.75, growing left and down by the measured text size.
		/// </summary>
		private void FormatDrawingContext(string text)
		{
			var size = MeasureText(text);

			TextGeometry.Positions.Clear();

			var y = 3.75 - size.Height;
			var x = 11.57 - size.Width;

			TextGeometry.Positions.Add(new Point3D(11.57, y, 0));
			TextGeometry.Positions.Add(new Point3D(11.57, 3.75, 0));
			TextGeometry.Positions.Add(new Point3D(x, 3.75, 0));
			TextGeometry.Positions.Add(new Point3D(x, y, 0));
		}
		#endregion
	}
}
