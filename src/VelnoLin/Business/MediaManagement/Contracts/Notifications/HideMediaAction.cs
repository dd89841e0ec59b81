/*
 * Tells whether media was hidden (0) or unhidden (1).
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public enum HideMediaAction
    {
        Hidden = 0,
        UnHidden = 1
    }
}
