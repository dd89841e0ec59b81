namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The arguments of a click on a timeline image.
    /// </summary>
    public interface IImageItemClickedEventArgs
    {
    }
}
