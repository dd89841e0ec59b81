using Microsoft.Practices.Unity.ObjectBuilder;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Unity container extension to add the build strategy for initializing readonly <see cref="Contracts.InAttribute"/>-decorated fields.
    /// </summary>
    public class InjectReadonlyFieldsExtension : Microsoft.Practices.Unity.UnityContainerExtension
    {
        /// <summary>
        /// Add the build strategy for initializing readonly <see cref="Contracts.InAttribute"/>-decorated fields.
        /// </summary>
        protected override void Initialize()
        {
            // Added at the creation stage, so it runs as part of building each object rather than
            // after the build.
            Context.Strategies.Add(new InjectReadonlyFieldsStrategy(Container),
                UnityBuildStage.Creation);
        }
    }
}
