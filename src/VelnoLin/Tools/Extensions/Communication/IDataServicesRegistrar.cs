namespace VelnoLin.Tools.Extensions.Communication
{
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// The interface for <see cref="IDataServicesRegistrar"/>
    /// </summary>
    public interface IDataServicesRegistrar
    {
        /// <summary>
        /// Gets the application parts
        /// </summary>
        IEnumerable<Assembly> ApplicationParts { get; }

        /// <summary>
        /// Registers an application part.
        /// </summary>
        IDataServicesRegistrar RegisterApplicationPart(Assembly assembly);
    }
}
