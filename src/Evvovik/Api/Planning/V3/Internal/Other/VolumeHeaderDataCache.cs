/*
 * Caches volume headers per volume GUID so the gateway is queried at most once per volume that has
 * a header. Each Get wraps the cached header in a new VolumeHeaderInfo.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Internal.Other
{
    internal class VolumeHeaderDataCache
    {
        private readonly IVolumeHeaderDataGateway _volumeHeaderDataGateway;
        private readonly Dictionary<Guid, VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader> _cache = new Dictionary<Guid, VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader>();

        public VolumeHeaderDataCache(IVolumeHeaderDataGateway volumeHeaderDataGateway)
        {
            _volumeHeaderDataGateway = volumeHeaderDataGateway;
        }

        public VolumeHeaderInfo Get(Guid volumeGuid)
        {
            // Only successful loads are cached. A volume without a header returns null and is
            // queried again on every call.
            if (!_cache.TryGetValue(volumeGuid, out var volumeHeader))
            {
                var loadResult = _volumeHeaderDataGateway.TryLoadVolumeHeader(volumeGuid);
                if (!loadResult.HasValue)
                    return null;

                volumeHeader = loadResult.Value;
                _cache[volumeGuid] = volumeHeader;
            }

            // A new wrapper is created on every call around the same cached header instance.
            return new VolumeHeaderInfo(volumeHeader);
        }
    }
}
