/*
 * Holds a static flag and an internal static Initialize entry point.
 */
namespace VelnoLin.Tools.Internal
{
    class RuntimeStub
    {
        static bool isInitialized;

        static internal void Initialize()
        {
        }
    }
}
