/*
 * Collects assemblies keyed by their full name, so registering the same assembly twice keeps one
 * entry; each registration returns the registrar so calls can be chained.
 */
using System.Collections.Generic;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Communication
{
    public class DataServicesRegistrar : IDataServicesRegistrar
    {
        private readonly Dictionary<string, Assembly> _assemblies;

        public IEnumerable<Assembly> ApplicationParts => _assemblies.Values;

        public IDataServicesRegistrar RegisterApplicationPart(Assembly assembly)
        {
            // A null assembly is ignored rather than rejected, and the chain continues.
            if (assembly == null) return this;

            _assemblies[assembly.FullName] = assembly;
            return this;
        }
        
        public DataServicesRegistrar()
        {
            _assemblies = new Dictionary<string, Assembly>();
        }
    }
}
