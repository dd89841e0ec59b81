using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;

using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// Exposes only the logical name, taken from either the stored DTO or the business model, so
    /// both the listing and the registrar return the same public shape.
    /// </summary>
    internal class MediaDescriptorSummary : IMediaDescriptorSummary
    {
        internal MediaDescriptorSummary(MediaBaseDescriptorDto that)
        {
            LogicalName = that.LogicalName;
        }

        internal MediaDescriptorSummary(IMediaBaseDescriptorModel that)
        {
            LogicalName = that.LogicalName;
        }
        public string LogicalName { get; private set; }
    }
}
