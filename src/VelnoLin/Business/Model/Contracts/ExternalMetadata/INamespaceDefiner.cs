using System;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines an interface for defining namespaces and metadata for patients.
    /// </summary>
    public interface INamespaceDefiner
    {
        /// <summary>
        /// Defines a namespace with a <paramref name="name">specific name</paramref>.
        /// </summary>
        /// <param name="name">[D]The <see cref="string">name</see> of the namespace to define</param>
        /// <returns>Returns an instance of type <see cref="INamespaceBuilder"/>.</returns>
        /// <exception cref="ArgumentNullException">Will be throw when parameter <paramref name="name"/> is <see langword="null"/>.</exception>
        INamespaceBuilder DefineNamespaceFor(string name);

        /// <summary>
        /// Checks if a namespace is defined by a <paramref name="name">specific name</paramref>.
        /// </summary>
        /// <param name="name">[D]The <see cref="string">name</see> of the namespace to check</param>
        /// <returns>Returns <see langword="true"/> if the namespace has been defined, <see langword="false"/> otherwise.</returns>
        /// <exception cref="ArgumentNullException">Will be throw when parameter <paramref name="name"/> is <see langword="null"/>.</exception>
        bool NamespaceIsDefinedFor(string name);
    }
}
