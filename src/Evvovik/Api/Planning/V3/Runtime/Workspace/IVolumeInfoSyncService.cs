/*
 * Reads, writes and watches sync data for a volume: GetData returns the complete form, SetData
 * takes the plain VolumeInfoSyncData type, and AttachChangeHandler returns an IDisposable.
 */
using System;

using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Runtime.Workspace {
  public interface IVolumeInfoSyncService {
    IDisposable AttachChangeHandler(VolumeMediaData source, Action<VolumeInfoSyncDataComplete> dataChangedCallback);
    VolumeInfoSyncDataComplete GetData(VolumeMediaData source);
    void SetData(VolumeInfoSyncData dataToSet, VolumeMediaData target);
  }
}
