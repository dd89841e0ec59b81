/*
 * Mutable data holder for a computed image: its name, requesting station, creation time, pixel
 * header and whether a user triggered it.
 */
using System;

namespace Evvovik.Api.Common.V1.Acquisition
{
  public class ComputedImageInfo
  {
    public string Name { get; set; }
    public string RequestingStationName { get; set; }
    public DateTime CreationTimeStamp { get; set; }
    public ImageHeader ImageHeader { get; set; }
    public bool WasTriggeredByUser { get; set; }
  }
}
