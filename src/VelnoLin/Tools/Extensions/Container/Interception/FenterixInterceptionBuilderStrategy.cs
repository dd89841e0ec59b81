/*
 * Unity build-pipeline strategy that passes lifecycle points to a shared interceptor: after
 * build-up it reports the object as created, and after tear-down it reports it as destroyed. The
 * pre-stages do nothing.
 */
using Microsoft.Practices.ObjectBuilder2;

namespace VelnoLin.Tools.Extensions.Container.Interception
{
    internal class FenterixInterceptionBuilderStrategy : IBuilderStrategy
    {
        #region Private members

        private readonly FenterixContainerInterceptor _interceptor;
        #endregion Private members

        #region Constructor

        public FenterixInterceptionBuilderStrategy(FenterixContainerInterceptor interceptor)
        {
            _interceptor = interceptor;
        }

        #endregion Constructor

        #region IBuilderStrategy Members

        public void PreBuildUp(IBuilderContext context)
        { }

        public void PostBuildUp(IBuilderContext context)
        {
            // By post build-up, context.Existing holds the object the pipeline produced, which is
            // passed on as the created instance.
            _interceptor.OnInstanceCreated(context.Existing);
        }

        public void PreTearDown(IBuilderContext context)
        { }

        public void PostTearDown(IBuilderContext context)
        {
            _interceptor.OnInstanceDestroyed(context.Existing);
        }

        #endregion IBuilderStrategy Members
    }
}
