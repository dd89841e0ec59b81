using VelnoLin.Tools.Extensions;
using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Configuration
{
    internal static class TimelineConfiguration
    {
        #region fields

        /// <summary>
        /// size of the reduced timeline brushes
        /// </summary>
        private static readonly int _reducedTimelineBrushSize;

        /// <summary>
        /// size of the timeline brushes
        /// </summary>
        private static readonly int _timelineBrushSize;
        #endregion

        /// <summary>
		/// Initializes the <see cref="TimelineConfiguration"/> class.
		/// </summary>
		static TimelineConfiguration()
		{
			// A missing section leaves this null; the 20 fallbacks then apply only if
			// GetConfigurationValue handles a null collection.
			NameValueCollection section = ConfigurationManager.GetSection("TimelineConfiguration") as NameValueCollection;
			_timelineBrushSize = section.GetConfigurationValue("TimelineBrushSize", 20);
			_reducedTimelineBrushSize = section.GetConfigurationValue("ReducedTimelineBrushSize", 20);
		}

		#region properties

		/// <summary>
		/// Gets the size of the timeline brushes.
		/// </summary>
		/// <value>
		/// The size of the timeline brushes.
		/// </value>
		public static int TimelineBrushSize
		{
			get
			{
				return _timelineBrushSize;
			}
		}

		/// <summary>
		/// Gets the size of the reduced timeline brushes.
		/// </summary>
		/// <value>
		/// The size of the reduced timeline brushes.
		/// </value>
		public static int ReducedTimelineBrushSize
		{
			get
			{
				return _reducedTimelineBrushSize;
			}
		}
		#endregion
    }
}
