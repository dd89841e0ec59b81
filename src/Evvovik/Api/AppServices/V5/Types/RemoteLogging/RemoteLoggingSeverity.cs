/*
 * Explicit values from 0 to 4, so an unset severity reads as Undefined.
 */
namespace Evvovik.Api.AppServices.V5.Types.RemoteLogging
{
    public enum RemoteLoggingSeverity
    {
        Undefined = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4
    }
}
