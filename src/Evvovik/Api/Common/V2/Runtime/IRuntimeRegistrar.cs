namespace Evvovik.Api.Common.V2.Runtime
{
    public interface IRuntimeRegistrar
    {
        /// <summary>
        /// Registers a folder or an assembly file for runtime assembly resolution.
        /// </summary>
        void AddProbingPath(string path);

        void AddProbingAssembly(string fullFileName);
    }
}
