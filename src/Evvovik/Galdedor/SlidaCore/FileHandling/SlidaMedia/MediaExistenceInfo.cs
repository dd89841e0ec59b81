/*
 * Says whether a media path names nothing, a file or a directory.
 */
namespace Evvovik.Galdedor.SlidaCore.FileHandling.SlidaMedia
{
    public enum MediaExistenceInfo
    {
        MediaDoesNotExist,
        MediaIsFile,
        MediaIsDirectory
    }
}
