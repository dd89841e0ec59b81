/*
 * Immutable value object holding six fields of a media summary. MediaSummaryGatewayFacade copies
 * them from the platform's IMediaSummary so that API consumers can read them without the media
 * management contracts.
 */
using System;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  internal class MediaSummaryFacade : IMediaSummaryFacade
  {
    public MediaSummaryFacade(int id,Guid guid, Guid? parentGuid, string name, DateTime creationTimeStamp, string descriptorLogicalName)
    {
      Id = id;
      Guid = guid;
      ParentGuid = parentGuid;
      Name = name;
      CreationTimeStamp = creationTimeStamp;
      DescriptorLogicalName = descriptorLogicalName;
    }

    public int Id { get; private set; }
    public Guid Guid { get; private set; }
    /// <summary>
    /// Nullable and passed through as given by the source summary.
    /// </summary>
    public Guid? ParentGuid { get; private set; }
    public string Name { get; private set; }
    public DateTime CreationTimeStamp { get; private set; }
    public string DescriptorLogicalName { get; private set; }
  }
}
