using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.ToolsArea
{
    /// <summary>
    /// The keys of the sections that the system itself puts into the tools area.
    /// </summary>
    public static class SystemToolsSections
    {
        public static readonly Guid ExposureToolsSectionKey = new Guid("d8abff33-9edf-4cea-92ec-520921c73884");
    }
}
