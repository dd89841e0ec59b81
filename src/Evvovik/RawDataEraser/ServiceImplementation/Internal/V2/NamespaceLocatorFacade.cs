/*
 * Looks up platform metadata namespaces by name and returns each one wrapped in a NamespaceFacade
 * for API consumers.
 */
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  internal class NamespaceLocatorFacade : INamespaceLocatorFacade
  {


    private readonly INamespaceLocator _namespaceLocator;

    public NamespaceLocatorFacade(INamespaceRepository namespaceLocator)
    {
      _namespaceLocator = namespaceLocator;
    }

    public INamespaceFacade GetNamespaceFor(string name)
    {
      // Every call builds a new wrapper; nothing is cached between lookups.
      return new NamespaceFacade(_namespaceLocator.GetNamespaceFor(name));
    }
  }
}
