/*
 * Each constructor stores a new Unity ResolvedParameter for TResolveType in the inherited
 * property.
 */
using Microsoft.Practices.Unity;

namespace VelnoLin.Tools.Extensions.Container
{
    public sealed class FenterixResolvedParameter<TResolveType> : FenterixInjectionParamterValue
    {
        public FenterixResolvedParameter()
        {
             InjectionParameterValue = new ResolvedParameter<TResolveType>();
        }

        public FenterixResolvedParameter(string name)
        {
            // The name selects a named registration of TResolveType instead of the default one.
            InjectionParameterValue = new ResolvedParameter<TResolveType>(name);
        }
    }
}
