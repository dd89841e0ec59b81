using System;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    internal class SystemSettingsService : ISystemSettingsService
    {
        private readonly Func<Evvovik.Api.Common.V1.CoreServices.ISystemSettings> _systemSettingsFactrory;

        public SystemSettingsService(Func<Api.Common.V1.CoreServices.ISystemSettings> systemSettingsFactrory)
        {
            _systemSettingsFactrory = systemSettingsFactrory;
        }

        /// <summary>
        /// Calls the factory on each request, so a factory that builds new settings returns current
        /// values each time.
        /// </summary>
        public ISystemSettings GetSettings()
        {
            return _systemSettingsFactrory();
        }
    }
}
