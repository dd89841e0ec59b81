/*
 * Exposes the platform's exposure tools section key through the API's system sections interface.
 */
using System;

namespace Evvovik.Api.Common.V2.Internal.ToolsArea.ToolsSections
{
    internal class SystemToolsSections : Evvovik.Api.Common.V2.ToolsArea.ISystemToolsSections
    {
        public Guid ExposureToolsSectionKey => Evvovik.Sidexis.Business.Common.Contracts.ToolsArea.SystemToolsSections.ExposureToolsSectionKey;
    }
}
