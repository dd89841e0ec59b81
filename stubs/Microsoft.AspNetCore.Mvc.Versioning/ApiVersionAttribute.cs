// A stand-in for ApiVersionAttribute of Microsoft.AspNetCore.Mvc.Versioning: the package is served only in versions
// that do not support .NET Framework 4.8. The code marks its ASP.NET Core DeviceService with [ApiVersion("2")]
// beside the route "v{version:apiVersion}". The attribute only carries the version; nothing here hosts ASP.NET Core,
// so no route constraint or version selection reads it.
using System;

namespace Microsoft.AspNetCore.Mvc
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
