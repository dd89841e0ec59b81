/*
 * Holds an internal static Initialize entry point and a private static initialized flag.
 */
namespace VelnoLin.Data.Dto.Internal
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        internal static void Initialize()
        {
        }
    }
}
