/*
 * Immutable request item that bundles a media share, whether the share is local or remote, and the
 * free disk space it must offer, with a log-text rendering.
 */
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class MediaShareValidationRequestItem
    {
        /// <summary>
        /// No argument is checked here. MediaShareValidationRequestItemExtensions.Assert enforces a
        /// non-null share and positive space.
        /// </summary>
        public MediaShareValidationRequestItem(MediaShareOption mediaShareOption, MediaShare mediaShare, double requiredFreeDiskSpace)
        {
            this.MediaShareOption = mediaShareOption;
            this.MediaShare = mediaShare;
            this.RequiredFreeDiskSpace = requiredFreeDiskSpace;
        }

        public MediaShareOption MediaShareOption { get; }

        public MediaShare MediaShare { get; }

        public double RequiredFreeDiskSpace { get; }

        public string ToLogMessageInternal()
        {
            // A null MediaShare throws here, because its own log method is called.
            // RequiredFreeDiskSpace is left out of the text.
            return $"Media share option: '{this.MediaShareOption}'. Media share: '{this.MediaShare.ToLogMessageInternal()}'.";
        }
    }
}
