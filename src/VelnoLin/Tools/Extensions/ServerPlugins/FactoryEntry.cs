using System;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    /// <summary>
    /// Base metadata class for factory objects - that allow to produce instances for injected interfaces/
    /// </summary>
    internal class FactoryEntry
    {
        /// <summary>
        /// Arguments are stored as given, with no null or type checks; ConcreteFactory results are
        /// not verified against ProducedType.
        /// </summary>
        public FactoryEntry(Type producedType, Guid factoryGuid, Func<object> concreteFactory)
        {
            ProducedType = producedType;
            // Identifies the factory separately from ProducedType, so several factories may share
            // one produced type.
            FactoryGuid = factoryGuid;
            ConcreteFactory = concreteFactory;
        }

        /// <summary>
        /// Type produced factory created
        /// </summary>
        public Type ProducedType { get; private set; }

        /// <summary>
        /// Factory guid
        /// </summary>
        public Guid FactoryGuid { get; private set; }

        /// <summary>
        /// Factory creator method
        /// </summary>
        public Func<object> ConcreteFactory { get; private set; }
    }
}
