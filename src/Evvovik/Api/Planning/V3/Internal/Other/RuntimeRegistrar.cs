/*
 * Passes assembly probing registrations straight through to the injected probing registrar without
 * checks or state of its own: directories and single assembly files each go to the matching call.
 */
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Planning.V3.Configuration;

namespace Evvovik.Api.Planning.V3.Internal.Other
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
