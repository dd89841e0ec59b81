/*
 * Error codes 1 to 8 for media share paths, with UNC path failures at 2 to 4 and local path
 * failures at 5 to 8.
 */
namespace VelnoLin.Business.Provisioning.Model
{
  public static class MediaShareErrorCode
  {
    public const int ParsingIncomplete = 1;
    public const int UncPathCannotResolveLocalPath = 2;
    public const int UncPathInvalidFormat = 3;
    public const int UncPathNameIsEmpty = 4;

    public const int LocalPathShareNameIsEmpty = 5;
    public const int LocalPathInvalidFormat = 6;
    public const int LocalPathInvalidAbsolutePath = 7;
    public const int LocalPathNameIsEmpty = 8;
  }
}
