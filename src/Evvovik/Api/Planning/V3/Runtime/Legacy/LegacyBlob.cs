/*
 * Exposes a legacy metadata blob. Its name is copied at construction, and each GetBlobStream call
 * returns the wrapped blob's RawBlob stream directly.
 */
using System.IO;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    public class LegacyBlob
    {
        private readonly LegacyMetadataBLOB _that;

        internal LegacyBlob(LegacyMetadataBLOB that)
        {
            _that = that;
            Name = that.Name;
        }

        public string Name { get; private set; }

        public Stream GetBlobStream()
        {
            return _that.RawBlob;
        }
    }
}
