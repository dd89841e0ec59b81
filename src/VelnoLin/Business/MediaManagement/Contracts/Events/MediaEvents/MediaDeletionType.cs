/*
 * Distinguishes soft deletion, restoration and permanent deletion in media events.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    public enum MediaDeletionType
    {
        Deleted,
        Restored,
        DeletedPermanent
    }
}
