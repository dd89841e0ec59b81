/*
 * Read-only media metadata: identity, name, descriptor logical name, anatomic regions, owning
 * patient, acquisition or import time, and an IsInitial flag.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.Media
{
  public interface IMediaSummary
  {
    Guid Guid { get; }
    string Name { get; }
    bool IsInitial { get; }
    string DescriptorLogicalName { get; }
    IEnumerable<string> AnatomicRegions { get; }
    Guid PatientGuid { get; }
    DateTime AcquisitionOrImportTimeStamp { get; }
  }
}
