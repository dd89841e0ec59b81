/*
 * Media contract for deleting an element and restoring it again.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IDeleteMediaBaseModel
    {
        void Delete();
        void Restore();
    }
}
