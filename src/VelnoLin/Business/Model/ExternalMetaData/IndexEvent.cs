/*
 * Lists three index events: an added path, a created directory, a deleted directory.
 */
namespace VelnoLin.Business.Model.ExternalMetaData
{
    internal enum IndexEvent
    {
        PathAdded,
        DirectoryCreated,
        DirectoryDeleted,
    }
}
