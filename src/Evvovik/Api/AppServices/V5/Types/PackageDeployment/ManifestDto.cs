/*
 * Holds only an integer manifest version, which reads zero when unset.
 */
namespace Evvovik.Api.AppServices.V5.Types.PackageDeployment
{
    public class ManifestDto
    {
        public int Version { get; set; }
    }
}
