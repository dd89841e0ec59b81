/*
 * Loads volume data by GUID and, for extension media, a bag wrapping a model of the caller-chosen
 * type.
 */
using System;

using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Runtime.Media {
  public interface IMediaFactory {
    VolumeMediaData LoadVolume(Guid volumeGuid);

    ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid extensionMediaGuid);
  }
}
