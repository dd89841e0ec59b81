/*
 * Kinds of media info change: a title change or a Dap change.
 */
namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public enum MediaInfoChangeType
    {
        ChangeTitle,
        ChangeDap
    }
}
