/*
 * Kinds of progress notification: start, end and change.
 */
namespace Evvovik.Business.Sidexis3GApp
{
    public enum ProgressMessageType
    {
        ProgressStart,
        ProgressEnd,
        ProgressChanged
    }
}
