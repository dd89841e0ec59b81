/*
 * Passes assembly probing paths and assembly file names straight to the injected probing
 * registrar, without validation or state of its own.
 */
using System;
using VelnoLin.Tools.Extensions.Runtime;
using ApiCommon = Evvovik.Api.Common.V2;

namespace Evvovik.Api.Common.V2.Internal.Runtime
{
    internal class RuntimeRegistrar : ApiCommon.Runtime.IRuntimeRegistrar
    {
        private readonly IProbingRegistrar _probingRegistrar;

        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        public void AddProbingPath(String path)
        {
            _probingRegistrar.AddProbingPath(path);
        }

        public void AddProbingAssembly(String fullFileName)
        {
            _probingRegistrar.AddProbingAssembly(fullFileName);
        }
    }
}
