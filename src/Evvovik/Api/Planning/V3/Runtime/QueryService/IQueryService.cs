/*
 * Lookups over open workspaces, the current patient, media and volumes. Media can be fetched
 * singly by GUID, by parent or by patient, with generic methods narrowing extension media by a
 * type argument. Volumes resolve from an extension GUID or from their own GUID, and a volume info
 * can then be passed to TryLoadHeaderData.
 */
using System;
using System.Collections.Generic;

using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Legacy;

namespace Evvovik.Api.Planning.V3.Runtime.QueryService {
  public interface IQueryService {
    IEnumerable<OpenWorkspaceInfo> GetOpenWorkspaces();

    PatientInfo TryGetCurrentPatient();

    /// <summary>
    /// This method and the next share one signature; only the Try prefix tells them apart.
    /// </summary>
    ExtensionMediaInfo GetExtensionMedia<TMedia>(Guid mediaGuid);

    ExtensionMediaInfo TryGetExtensionMedia<TMedia>(Guid mediaGuid);

    IEnumerable<ExtensionMediaInfo> GetExtensionMediaByParent<TMedia>(Guid parentGuid);

    IEnumerable<ExtensionMediaInfo> GetExtensionMediaByPatient<TMedia>(Guid patientGuid);

    IEnumerable<MediaInfo> GetMediaByPatient(Guid patientGuid);

    VolumeMediaInfo TryGetParentFor(Guid extensionMediaGuid);

    VolumeMediaInfo TryGetVolume(Guid volumeGuid);

    VolumeHeaderInfo TryLoadHeaderData(VolumeMediaInfo volumeMediaInfo);

    LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid);
  }
}
