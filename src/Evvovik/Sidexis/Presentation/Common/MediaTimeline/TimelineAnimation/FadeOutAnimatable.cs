/*
 * Fades the coverflows of a timeline by depth whenever the animated Position changes. A WPF
 * animation drives Position, and the override reads its Z as the current timeline depth. It places
 * each coverflow at FrontDistanceBetweenItems plus its index times DistanceBetweenItem. Items up
 * to three spacings beyond that depth stay fully visible, and items from 3.8 spacings on are
 * hidden. Items in between fade out linearly. TimelineViewModel, DistanceBetweenItem and
 * FrontDistanceBetweenItems have to be set before Position changes.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
	public class FadeOutAnimatable : Animatable
	{
		#region Fields

		/// <summary>
		/// The position property.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position",
										typeof(Point3D),
										typeof(FadeOutAnimatable),
										new FrameworkPropertyMetadata(
											new Point3D(0, 0, 0),
											FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// The timeline.
		/// </summary>
		private TimelineViewModel _timelineViewModel;

		/// <summary>
		/// The distance between items.
		/// </summary>
		private double _distanceBetweenItems;

		/// <summary>
		/// The front distance between items.
		/// </summary>
		private double _frontDistanceBetweenItems;
		#endregion Fields

		#region Properties

		public double DistanceBetweenItem
		{
			get { return _distanceBetweenItems; }
			set { _distanceBetweenItems = value; }
		}

		public double FrontDistanceBetweenItems
		{
			get { return _frontDistanceBetweenItems; }
			set { _frontDistanceBetweenItems = value; }
		}

		public TimelineViewModel TimelineViewModel
		{
			get { return _timelineViewModel; }
			set { _timelineViewModel = value; }
		}

		/// <summary>
		/// Gets or sets Position.
		/// </summary>
		public Point3D Position
		{
			get { return (Point3D)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}
		#endregion Properties

		#region Overrides

		/// <summary>
		/// See <see cref="DependencyObject.OnPropertyChanged"/>
		/// </summary>
		/// <param name="e">
		/// </param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Only Position changes recompute opacities, and the base call runs first, so other
			// properties keep their normal behavior.
			if (e.Property == PositionProperty)
			{
				// Without a view model the new position is still stored, but no coverflow is
				// touched.
				if (_timelineViewModel == null)
				{
					return;
				}


				// Only the Z coordinate is used, because items are laid out along depth.
				double timelinePosition = ((Point3D)e.NewValue).Z;


				for (int i = 0; i < _timelineViewModel.Current.CoverflowsCount; i++)
				{
					ICoverflowViewModel coverflowViewModel = _timelineViewModel.Current.GetCoverflowAt(i);

					// Coverflow i sits at the front offset plus i spacings, so index 0 is at the
					// front distance itself.
					double coverflowPosition = _frontDistanceBetweenItems + (_distanceBetweenItems * i);

					double rightBound = timelinePosition + _distanceBetweenItems * 3;
					// This bound lies 0.8 spacings beyond rightBound, so the fade band is always
					// 0.8 spacings wide when the spacing is positive.
					double leftBound = rightBound + _distanceBetweenItems * 0.8;

					if (coverflowPosition <= rightBound)
					{
						coverflowViewModel.Opacity = 1;
					}
					else if (coverflowPosition >= leftBound)
					{
						coverflowViewModel.Opacity = 0;
					}
					else
					{
						// Worked example with spacing 10, front 5 and Z 0: rightBound is 30 and
						// leftBound is 38. Item 3 sits at 35, so its opacity is 1 - 5/8 = 0.375.
						coverflowViewModel.Opacity =
							1 - (coverflowPosition - rightBound) / (leftBound - rightBound);
					}
				}
			}
		}

		/// <summary>
		/// Implements <see cref="Freezable.CreateInstanceCore()"></see>
		/// </summary>
		/// <returns>
		/// In this case <see cref="FadeOutAnimatable"/>.
		/// </returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of this exact type. The plain fields are
			// not carried over by this method.
			return new FadeOutAnimatable();
		}
		#endregion Overrides
	}
}
