/*
 * Describes a directory tree recursively: its name, its files and nested DirectoryList
 * subdirectories.
 */
namespace Evvovik.Api.AppServices.V5.Types.PrivateStorage
{
    public class DirectoryList
    {
        public string Name { get; set; }

        public FileInfo[] Files { get; set; }

        public DirectoryList[] Directories { get; set; }
    }
}
