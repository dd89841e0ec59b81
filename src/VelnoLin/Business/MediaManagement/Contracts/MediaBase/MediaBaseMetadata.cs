/*
 * Holds per-media values kept beside a summary: an optional CustomDap, a custom region, a
 * calculated memory size and a name. TypedMediaSummary reaches this object lazily, through a
 * Lazy<MediaBaseMetadata>.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.TypeMapping;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public class MediaBaseMetadata
    {
        /// <summary>
        /// Null means that no custom value was set.
        /// </summary>
        public double? CustomDap { get; set; }

        public string CustomRegion { get; set; }

        public UInt64 CalculatedMemorySize { get; set; }

        public string Name { get; set; }
    }
}
