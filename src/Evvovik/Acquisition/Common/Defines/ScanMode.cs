/*
 * Six scan modes numbered 0 to 5, so dostandard is the default.
 */
namespace Evvovik.Acquisition.Common.Defines
{
    public enum ScanMode
    {
        dostandard,
        dooem,
        doservice,
        doaccept,
        doconst,
        dotemplate,
    }
}
