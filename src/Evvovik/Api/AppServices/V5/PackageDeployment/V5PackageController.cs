/*
 * Serves deployment packages under v5/package, letting callers list their metadata, download one
 * as a zip, upload or replace one from the raw request body, and delete one. All storage goes
 * through the server package manager, and the controller only maps between HTTP and that manager.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Fundamentals.Authentication;
using Evvovik.Api.AppServices.V5.PackageDeployment;
using Evvovik.Api.AppServices.V5.Types.PackageDeployment;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V5.PackageDeployment
{
    [RoutePrefix("v5/package")]
    [SidexisLinkAuthenticator("FooBar")]
    [VelnoLin.Fundamentals.Authentication.RequireHttps]
    public class V5PackageController : ApiController
    {
        readonly IServerPackageManager _serverPackageManager;

        public V5PackageController(IServerPackageManager serverPackageManager)
        {
            _serverPackageManager = serverPackageManager;
        }

        [HttpGet]
        [Route("")]
        [ActionName("GetAll")]
        public PackageInfo[] GetAll()
        {
            // Only the name, product description and version are copied into the listing, so no
            // package content is sent here.
            return _serverPackageManager.Packages.Select(packageInfoInternal => new PackageInfo
            {
                PackageName = packageInfoInternal.PackageName, ProductDescription = packageInfoInternal.ProductDescription, Version = packageInfoInternal.Version
            }).ToArray();
        }

        [HttpGet]
        [Route("{packageName}")]
        [ActionName("Get")]
        public System.Net.Http.HttpResponseMessage Get(string packageName)
        {
            var packageInfo = _serverPackageManager.LoadPackage(packageName);

            // The stored bytes are wrapped in a MemoryStream and sent as application/zip under the
            // package's own file name.
            return BaseExtensions.CreateResponse(new System.IO.MemoryStream(packageInfo.PackageContent), "application/zip", packageInfo.FileName);
        }

        [HttpPut]
        [Route("{packageName}")]
        [ActionName("Upload")]
        public async Task Upload(string packageName)
        {
            // The whole request body is read as binary before saving, and the same call serves
            // both a first upload and a replacement.
            var packageContent = await this.ReadBinaryContent();

            _serverPackageManager.SaveOrUpdatePackage(packageName, packageContent);

            Ok();
        }

        [HttpDelete]
        [Route("{packageName}")]
        [ActionName("Delete")]
        public void Delete(string packageName)
        {
            _serverPackageManager.TryDelete(packageName);
        }
    }
}
