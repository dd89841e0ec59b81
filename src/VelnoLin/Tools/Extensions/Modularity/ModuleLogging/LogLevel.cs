/*
 * The members take values 0 to 4 in declaration order, from All through Error.
 */
namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    public enum LogLevel
    {
        All,
        Debug,
        Info,
        Warn,
        Error
    }
}
