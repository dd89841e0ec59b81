/*
 * Selects the thread on which an event subscriber's action runs.
 */
namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    public enum FenterixThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
