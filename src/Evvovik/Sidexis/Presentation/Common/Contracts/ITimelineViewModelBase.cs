namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    public interface ITimelineViewModelBase
    {
    }
}
