/*
 * The events pass the full name of a created or deleted directory as a string.
 */
namespace VelnoLin.Tools.Extensions.IO
{
    public delegate void DirectoryPayload(string directoryFullName);

    public interface IDirectoryWatcher
    {
        event DirectoryPayload DirectoryCreated;
        event DirectoryPayload DirectoryDeleted;
    }
}
