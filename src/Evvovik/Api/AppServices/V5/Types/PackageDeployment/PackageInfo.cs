/*
 * Names a package with a product description and an integer version.
 */
namespace Evvovik.Api.AppServices.V5.Types.PackageDeployment
{
    public class PackageInfo
    {
        public string PackageName { get; set; }

        public string ProductDescription { get; set; }

        public int Version { get; set; }
    }
}
