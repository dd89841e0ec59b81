/*
 * Async appender overflow policy: Error reports and drops, Skip drops silently, Grow has no limit.
 */
namespace VelnoLin.Tools.Extensions.Logging.Log4net.Extensions
{
    public enum GrowType
    {
        Error,
        Skip,
        Grow
    }
}
