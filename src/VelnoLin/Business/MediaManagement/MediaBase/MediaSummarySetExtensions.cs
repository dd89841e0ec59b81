/*
 * Filters a summary set by state into a new MediaSummarySet holding only Complete or only
 * Incomplete summaries, leaving the input set unchanged.
 */
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public static class MediaSummarySetExtensions
    {
        public static IMediaSummarySet OnlyStateComplete(this IMediaSummarySet mediaSummarySet)
        {
            // ToList runs the filter at once, so later additions to the source collection do not
            // reach the result; a null set throws.
            return new MediaSummarySet(mediaSummarySet.Summaries.Where(summary => summary.State == MediaState.Complete).ToList());
        }

        public static IMediaSummarySet OnlyStateIncomplete(this IMediaSummarySet mediaSummarySet)
        {
            return new MediaSummarySet(mediaSummarySet.Summaries.Where(summary => summary.State == MediaState.Incomplete).ToList());
        }
    }
}
