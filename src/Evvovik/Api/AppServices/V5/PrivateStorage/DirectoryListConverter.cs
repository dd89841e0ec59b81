/*
 * Builds a tree of DirectoryList nodes from a directory on disk, recursing through subdirectories
 * up to a fixed depth and listing each directory's files with a download URL. The public
 * ToDirectoryList starts at the root with an empty relative path. The private overload extends
 * that path with "/" and each subdirectory name. ToFileInfo then turns the path and file name into
 * a URL under the base address.
 */
using System.IO;
using System.Linq;
using System.Web;
using Evvovik.Api.AppServices.V5.Types.PrivateStorage;
using FileInfo = Evvovik.Api.AppServices.V5.Types.PrivateStorage.FileInfo;

namespace Evvovik.Api.AppServices.V5.PrivateStorage
{
  internal class DirectoryListConverter
  {
    private readonly DirectoryInfo _directoryInfo;
    private readonly string _baseAddress;

    private const int MaxDirectoryDepth = 7;

    public DirectoryListConverter(DirectoryInfo directoryInfo, string baseAddress)
    {
      _directoryInfo = directoryInfo;
      _baseAddress = baseAddress;
    }

    public DirectoryList ToDirectoryList()
    {
      return ToDirectoryList(_directoryInfo, string.Empty);
    }

    private DirectoryList ToDirectoryList(DirectoryInfo directoryInfo, string relativePath, int depth = 0)
    {
      // The root is depth 0, so levels 1 to 7 are filled in and any directory at depth 8 comes
      // back as an empty DirectoryList, which ends the recursion.
      if (depth > MaxDirectoryDepth)
      {
        return new DirectoryList();
      }

      return new DirectoryList
      {
        Name = relativePath,
        Directories = directoryInfo.GetDirectories().Select(info => ToDirectoryList(info, relativePath + "/" + info.Name, depth + 1)).ToArray(),
        Files = directoryInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).Select(fileInfo => ToFileInfo(fileInfo, relativePath)).ToArray()
      };
    }

    private FileInfo ToFileInfo(System.IO.FileInfo fileInfo, string relativePath)
    {
      // Each path segment is escaped on its own so the separating slashes stay literal. For
      // relativePath "/a b" the split gives "" and "a b", rejoined as "/a%20b", and file "x.txt"
      // yields base + "/a%20b/x.txt". At the root the path is empty and the URL is base +
      // "/x.txt".
      return new FileInfo
      {
        CreationTime = fileInfo.CreationTime,
        Name = fileInfo.Name,
        SizeInBytes = fileInfo.Length,
        GetUrl = _baseAddress + string.Join("/", relativePath.Split('/').Select(s => System.Uri.EscapeDataString(s))) + "/" + System.Uri.EscapeDataString(fileInfo.Name)
      };
    }
  }
}
