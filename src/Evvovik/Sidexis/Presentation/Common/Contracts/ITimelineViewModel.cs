namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// The media timeline of the media selection: the patient's media and sessions by date.
    /// </summary>
    public interface ITimelineViewModel : ITimelineViewModelBase
    {
    }
}
