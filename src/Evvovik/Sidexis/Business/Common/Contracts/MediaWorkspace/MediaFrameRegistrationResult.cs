namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The outcome of an <see cref="IMediaFrameRegistrationAlgorithm"/> run. No caller reads more of it
    /// than that the task completed, so it carries no members yet.
    /// </summary>
    public class MediaFrameRegistrationResult
    {
    }
}
