/*
 * Tells whether media was deleted, restored or permanently deleted.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public enum MediaDeleteAction
    {
        Deleted = 0,
        Restored = 1,
        DeletedPermanent = 2
    }
}
