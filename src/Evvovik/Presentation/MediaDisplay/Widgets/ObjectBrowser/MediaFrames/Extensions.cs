/*
 * Gives a media frame a display title, falling back to its media root's creation time when the
 * frame's own title is blank.
 */
using System.Globalization;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    internal static class Extensions
    {
        public static string GetTitle(this IMediaFrameModel that)
        {
            // Null, empty or whitespace titles use the timestamp in the current UI culture; null
            // is passed as the fallback for a missing media root.
            return string.IsNullOrWhiteSpace(that.Title) ? that.MediaRoot.GetValueOrDefault(i => i.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture), (string)null) : that.Title;
        }
    }
}
