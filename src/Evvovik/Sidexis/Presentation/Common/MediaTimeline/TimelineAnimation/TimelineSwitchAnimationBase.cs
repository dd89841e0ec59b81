using System;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
	/// <summary>
	/// Base Animation class for the timeline switch
	/// </summary>
	public abstract class TimelineSwitchAnimationBase
	{
		public event Action PatientSessionSwitchAction = delegate { };

		public event Action TimelineSwitchAnimationCompleted = delegate { };

		private bool _animationPlaying;

		protected TimelineSwitchAnimationBase()
		{
			_animationPlaying = false;
		}

		public void Play()
		{
			// only start new animation, if none is in progress (button presses might got stacked up)
			if (_animationPlaying)
				return;

			// Reset only when the in-animation completes, so a Play during either phase is
			// dropped.
			_animationPlaying = true;
			StartAnimationOut();
		}

		protected void AnimationOutCompleted(object sender, EventArgs e)
		{
			// The content switch happens while the view is rotated away and fully transparent.
			PatientSessionSwitchAction();

			StartAnimationIn();
		}

		protected void AnimationInCompleted(object sender, EventArgs e)
		{
			TimelineSwitchAnimationCompleted();
			_animationPlaying = false;
		}

		protected abstract void StartAnimationOut();

		protected abstract void StartAnimationIn();
	}
}
