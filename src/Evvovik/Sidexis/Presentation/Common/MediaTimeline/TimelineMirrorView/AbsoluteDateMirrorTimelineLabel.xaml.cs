using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView
{
	/// <summary>
	/// Interaction logic for AbsoluteDateMirrorTimelineLabel.xaml
	/// </summary>
	public partial class AbsoluteDateMirrorTimelineLabel 
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="AbsoluteDateMirrorTimelineLabel"/> class.
		/// </summary>
		public AbsoluteDateMirrorTimelineLabel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the color of the brush.
		/// </summary>
		/// <param name="color">The color.</param>
		protected override void SetBrushColor(Color color)
		{
		}
	}
}
