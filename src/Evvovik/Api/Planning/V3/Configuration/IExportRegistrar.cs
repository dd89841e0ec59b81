/*
 * Contract for export registrations, with one method for custom exports and one for image exports.
 */
namespace Evvovik.Api.Planning.V3.Configuration {
  public interface IExportRegistrar {
    void RegisterCustomExport(CustomExportConfiguration customExportConfiguration);

    void RegisterImageExport(ImageExportConfiguration imageExportConfiguration);
  }
}
