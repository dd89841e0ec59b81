// A plain stand-in for Shell32, the COM interop of the Windows shell (Shell Controls and Automation), written from
// its one caller in this tree. It does no shell work: the interfaces are not COM imports, so a shell object cannot be
// cast to them and the caller treats every file as no shortcut, as it does on any COM failure.
namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object directory);
    }

    public interface Folder
    {
        FolderItem ParseName(string name);
    }

    public interface FolderItem
    {
        bool IsLink { get; }
    }
}
