/*
 * Shared identifiers and limits: the plugin and category GUIDs used by the factory, the
 * description and Erase, the one-day retention minimum, and the metadata namespace. It also holds
 * the metadata key (the same string as RawImageDTO.METADATA_KEY), the descriptor name filter and
 * the earliest trusted creation time.
 */
using System;

namespace Evvovik.EO2RawDataEraser
{
    internal static class EraserConfig
    {
        internal static readonly Guid Eraser = Guid.ParseExact("F57397A9-B004-4149-A608-B46478618599", "D");
        internal static readonly Guid EraserCategory = Guid.ParseExact("F548491C-85EE-42F7-86B3-DD452F7590A8", "D");

        internal const int EffectiveRetentionPeriodInDaysMinimum = 1;

        internal const string MetadataNamespace = "EO2";

        internal const string DescriptorLogicalName2D = "FF.Scan";
        internal static readonly DateTime MinTrustedTimeUtc = new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        internal const string MetadataPath = "Evvovik.Acquisition.SidexisServer.DTOs.RawImageDTO";
    }
}
