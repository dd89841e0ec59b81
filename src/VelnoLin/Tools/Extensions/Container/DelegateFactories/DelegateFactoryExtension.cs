using System;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace VelnoLin.Tools.Extensions.Container.DelegateFactories
{
    /// <summary>
    /// Enables resolving Func delegates that create the registered type with their arguments as constructor overrides.
    /// </summary>
    internal class DelegateFactoryExtension : UnityContainerExtension
    {
        /// <inheritdoc />
        protected override void Initialize()
        {
            // Added at PreCreation so the delegate is supplied before the container tries to
            // construct the Func type itself.
            Context.Strategies.Add(new DelegateFactory(Context), UnityBuildStage.PreCreation);
        }
    }
}
