using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Common.PackageDeployment;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V3.PackageDeployment
{
    /// <summary>
    /// A package management service.
    /// </summary>
    [RoutePrefix("v3/package")]
    public class V3PackageController : ApiController
    {
        private readonly IServerPackageManager _serverPackageManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="V3PackageController"/> class.
        /// </summary>
        /// <param name="serverPackageManager">The server package manager.</param>
        public V3PackageController(IServerPackageManager serverPackageManager)
        {
            _serverPackageManager = serverPackageManager;
        }

        [HttpGet]
        [Route("")]
        [ActionName(nameof(GetAll))]
        public Types.PackageDeployment.PackageInfo[] GetAll()
        {
            // Maps to the public DTO so internal package types are not exposed over the API.
            return _serverPackageManager.Packages.Select(it => new Types.PackageDeployment.PackageInfo
            {
                PackageName = it.PackageName,
                ProductDescription = it.ProductDescription,
                Version = it.Version
            }).ToArray();
        }

        [HttpGet]
        [Route("{packageName}")]
        [ActionName(nameof(Get))]
        public HttpResponseMessage Get(string packageName)
        {
            // The file name is passed as the download file name and the content as the zip bytes; a null
            // container from LoadPackage would throw here.
            var package = _serverPackageManager.LoadPackage(packageName);
            return this.CreateResponse(new MemoryStream(package.PackageContent), "application/zip", package.FileName);
        }

        [HttpPut]
        [Route("{packageName}")]
        [ActionName(nameof(Upload))]
        public async Task Upload(string packageName)
        {
            byte[] package = await this.ReadBinaryContent();
            _serverPackageManager.SaveOrUpdatePackage(packageName, package);
            // The result of Ok() is discarded; the response status comes from the completed Task.
            Ok();
        }

        [HttpDelete]
        [Route("{packageName}")]
        [ActionName(nameof(Delete))]
        public void Delete(string packageName)
        {
            // Deleting a missing package is expected not to fail, so DELETE behaves idempotently.
            _serverPackageManager.TryDelete(packageName);
        }
    }
}
