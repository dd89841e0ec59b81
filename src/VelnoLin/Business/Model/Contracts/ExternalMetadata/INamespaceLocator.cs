// ReSharper disable once CheckNamespace

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines an interface for retrieving namespaces for patients.
    /// </summary>
    public interface INamespaceLocator
    {
        /// <summary>
        /// Retrieves the namespace instance belonging to a patient.
        /// </summary>
        /// <returns>Returns an instance of type <see cref="INamespace"/>.</returns>
        INamespace GetNamespaceFor(string name);
    }
}
