/*
 * Unity container extension that, when the container initializes it, adds the interception
 * strategy at the Creation stage, linking that container's build pipeline to the supplied
 * interceptor.
 */
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace VelnoLin.Tools.Extensions.Container.Interception
{
    internal class FenterixInterceptionExtension : UnityContainerExtension
    {
        private readonly FenterixContainerInterceptor _interceptor;

        public FenterixInterceptionExtension(FenterixContainerInterceptor interceptor)
        {
            _interceptor = interceptor;
        }

        protected override void Initialize()
        {
            Context.Strategies.Add(new FenterixInterceptionBuilderStrategy(_interceptor), UnityBuildStage.Creation);
        }
    }
}
