/*
 * Carries a request to show, hide, fix or release a media summary on a routed event, together with
 * optional display data of any type. The constructor sets both values once.
 */
using System.Windows;

namespace Evvovik.Galdedor.Presentation.Common.Events
{
    public class ShowMediaSummaryRoutedEventArgs : RoutedEventArgs
    {
        #region constructor/destructor

        public ShowMediaSummaryRoutedEventArgs(RoutedEvent routedEvent, MediaSummaryAction summaryAction, object displayInfo = null)
            : base(routedEvent)
        {
            SummaryAction = summaryAction;
            DisplayInfo = displayInfo;
        }

        #endregion constructor/destructor

        #region properties

        /// <summary>
        /// Null unless the raiser supplies it.
        /// </summary>
        public object DisplayInfo { get; private set; }

        public MediaSummaryAction SummaryAction { get; private set; }

        #endregion properties

        #region auxiliary classes, enums
        
        public enum MediaSummaryAction
        {
            Show,
            Hide,
            Fix,
            Release
        }

        #endregion auxiliary classes, enums
    }
}
