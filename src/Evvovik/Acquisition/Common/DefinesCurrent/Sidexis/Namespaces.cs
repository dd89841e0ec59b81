/*
 * One compile-time constant, inlined into callers, so changing it requires rebuilding them.
 */
namespace Evvovik.Acquisition.Common.DefinesCurrent.Sidexis
{
    public static class Namespaces
    {
        public const string OPSL = "EO2";
    }
}
