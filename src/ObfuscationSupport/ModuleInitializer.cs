/*
 * Declares an internal initializer whose Initialize method does nothing when called.
 */
using System.Runtime.CompilerServices;

namespace ObfuscationSupport
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        internal static void Initialize() { }
    }
}
