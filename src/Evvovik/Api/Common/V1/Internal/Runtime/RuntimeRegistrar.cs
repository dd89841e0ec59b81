/*
 * Hands the API's two probing calls to the probing registrar, passing each path or assembly file
 * name on unchanged, and holds no state besides that registrar.
 */
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Common.V1.Runtime;

namespace Evvovik.Api.Common.V1.Internal.Runtime
{
    internal class RuntimeRegistrar : IRuntimeRegistrar
    {
        private readonly IProbingRegistrar _probingRegistrar;

        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        public void AddProbingPath(string path)
        {
            _probingRegistrar.AddProbingPath(path);
        }

        public void AddProbingAssembly(string fullFileName)
        {
            _probingRegistrar.AddProbingAssembly(fullFileName);
        }
    }
}
