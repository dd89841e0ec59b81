/*
 * Media contract for hiding an element and showing it again.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IHideMediaBaseModel
    {
        void Hide();
        void UnHide();
    }
}
