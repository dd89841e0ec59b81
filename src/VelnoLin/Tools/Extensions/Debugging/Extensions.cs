/*
 * Lets any object hand itself, a hint and a flag to one shared static registrar; calling it before
 * the internal setter assigns that registrar throws a plain Exception.
 */
using System;
using VelnoLin.Tools.Extensions.Debugging.Contracts;

namespace VelnoLin.Tools.Extensions.Debugging
{
    public static class Extensions
    {
        internal static IDebugRegistrar DebugRegistrar { get; set; } 

        public static void RegisterForDebug(this object instance, string hint = "", bool mustBeDestroyedWhenPatientIsRegistered = false)
        {
            if (DebugRegistrar is null)
                throw new Exception("DebugRegistrar was not set for UI components.");

            DebugRegistrar.Register(instance, hint, mustBeDestroyedWhenPatientIsRegistered);
        }
    }
}
