/*
 * Immutable description of a media descriptor, passed to IMediaDescriptorRegistrar to register or
 * update it. The constructor checks only the logical name; the other strings may be null.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.Media
{
  public sealed class MediaDescriptorConfiguration
  {
    public MediaDescriptorConfiguration(
      string logicalName,
      MediaCategory mediaCategory,
      MediaClassification mediaClassification,
      bool isXray,
      string classicTakeType,
      string anatomicRegions,
      string iconResourceKey = null,
      params DescriptorLocalizationConfiguration[] descriptorLocalizations)
    {
      // A null logical name throws System.Exception through Assertion. An empty name is accepted,
      // unlike the whitespace checks on localization names.
      Assertion.NotNull(logicalName, nameof(logicalName));

      this.LogicalName = logicalName;
      this.MediaCategory = mediaCategory;
      this.MediaClassification = mediaClassification;
      this.IsXray = isXray;
      this.ClassicTakeType = classicTakeType;
      this.AnatomicRegions = anatomicRegions;
      this.IconResourceKey = iconResourceKey;
      // Passing null explicitly for the params array yields an empty collection, so
      // DescriptorLocalizations is never null. Omitting the argument already gives an empty array.
      this.DescriptorLocalizations = descriptorLocalizations ??
                                     new DescriptorLocalizationConfiguration[0];
    }

    public string LogicalName { get; private set; }

    public MediaCategory MediaCategory { get; private set; }

    public MediaClassification MediaClassification { get; private set; }

    public bool IsXray { get; private set; }

    public string ClassicTakeType { get; private set; }

    public string AnatomicRegions { get; private set; }

    public string IconResourceKey { get; private set; }

    public IReadOnlyCollection<DescriptorLocalizationConfiguration> DescriptorLocalizations { get; private set; }
  }
}
