/*
 * Plays a timeline switch as a rotate-and-fade in two phases. Play in the base class starts the
 * out phase. Over 350 ms with circular ease-in, the rotation node turns from 0 to 90 degrees and
 * the viewport fades to transparent. When the out rotation completes, the base handler raises the
 * switch event and starts the in phase. The in phase rotates from -90 back to 0 and fades in over
 * 500 ms with ease-out, and its completion ends the switch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
	public class TimelineRotationAnimation : TimelineSwitchAnimationBase
	{
		public const int ANIMATION_TIME_OUT = 350; //ms

		public const int ANIMATION_TIME_IN = 500; //ms

		private readonly AxisAngleRotation3D _rotationNode;

		private readonly Viewport3D _viewport;

		private readonly DoubleAnimation _rotationAnimationIn;

		private readonly DoubleAnimation _rotationAnimationOut;

		private readonly DoubleAnimation _opacityAnimationIn;

		private readonly DoubleAnimation _opacityAnimationOut;

		public TimelineRotationAnimation(AxisAngleRotation3D rotationNode, Viewport3D viewport)
		{
			_rotationNode = rotationNode;
			_viewport = viewport;

			// The out phase accelerates and the in phase decelerates, so motion is slowest at the
			// visible resting angle.
			var easeAnimation = new CircleEase { EasingMode = EasingMode.EaseIn };
			var easeAnimation2 = new CircleEase { EasingMode = EasingMode.EaseOut };


			_rotationAnimationOut = new DoubleAnimation
			{
				From = 0,
				To = 90,
				Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_OUT)),
				EasingFunction = easeAnimation,
			};

			_rotationAnimationIn = new DoubleAnimation
			{
				From = -90,
				To = 0,
				Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_IN)),
				EasingFunction = easeAnimation2
			};

			_opacityAnimationOut = new DoubleAnimation
			{
				From = 1,
				To = 0,
				Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_OUT)),
				EasingFunction = easeAnimation,
			};

			_opacityAnimationIn = new DoubleAnimation
			{
				From = 0,
				To = 1,
				Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_IN)),
				EasingFunction = easeAnimation2
			};

			// Only the rotation clocks report completion. The opacity animations share the same
			// durations, so they finish together with them.
			_rotationAnimationOut.Completed += AnimationOutCompleted;
			_rotationAnimationIn.Completed += AnimationInCompleted;
		}

		/// <summary>
		/// This property is write-only. Passing false mirrors the angles: the view leaves toward
		/// -90 and enters from 90, and both directions still settle at 0.
		/// </summary>
		public bool IsClockwise
		{
			set
			{
				if (value)
				{
					_rotationAnimationOut.From = 0;
					_rotationAnimationOut.To = 90;
					_rotationAnimationIn.From = -90;
					_rotationAnimationIn.To = 0;
				}
				else
				{
					_rotationAnimationOut.From = 0;
					_rotationAnimationOut.To = -90;
					_rotationAnimationIn.From = 90;
					_rotationAnimationIn.To = 0;
				}
			}
		}

		protected override void StartAnimationOut()
		{
			_rotationNode.BeginAnimation(AxisAngleRotation3D.AngleProperty, _rotationAnimationOut);
			_viewport.BeginAnimation(UIElement.OpacityProperty, _opacityAnimationOut);
		}

		protected override void StartAnimationIn()
		{
			_rotationNode.BeginAnimation(AxisAngleRotation3D.AngleProperty, _rotationAnimationIn);
			_viewport.BeginAnimation(UIElement.OpacityProperty, _opacityAnimationIn);
		}
	}
}
