using System.Collections.Generic;
using System.IO;

using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Runtime.Other {
  /// <summary>
  /// A service to load/save/delete stuff associated to the given anchor media.
  /// </summary>
  public interface IStorageService {
    /// <summary>
    /// The "Try" prefix marks that a missing key yields no data instead of an error.
    /// </summary>
    Stream TryLoadStream(MediaInfo anchorMedia, string key);

    /// <summary>
    /// T needs a public parameterless constructor and must be a reference type.
    /// </summary>
    T TryLoad<T>(MediaInfo anchorMedia, string key) where T : class, new();

    void SaveStream(MediaInfo anchorMedia, string key, Stream stream);

    void Save<T>(MediaInfo anchorMedia, string key, T value) where T : class, new();

    void Delete(MediaInfo anchorMedia, string key);

    /// <summary>
    /// Lists the keys stored under one anchor media, usable with Delete or the load calls.
    /// </summary>
    IEnumerable<string> GetKeysFor(MediaInfo anchorMedia);

  }
}
