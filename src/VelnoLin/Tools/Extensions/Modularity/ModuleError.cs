using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// A module that failed to initialize, as <see cref="FenterixModuleInitializer.ModuleErrors"/> lists it.
    /// </summary>
    public class ModuleError
    {
        public ModuleError(FenterixModuleInitializeException exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// Names the module and its assembly, with the failure as inner exception.
        /// </summary>
        public FenterixModuleInitializeException Exception { get; }
    }
}
