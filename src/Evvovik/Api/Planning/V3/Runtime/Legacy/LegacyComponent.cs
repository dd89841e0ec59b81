/*
 * Wraps a legacy metadata component. Its name is copied at once, while its properties and blobs
 * are wrapped only on first access and then cached as lists, so repeated reads return the same
 * wrapper objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    public class LegacyComponent
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;
        private readonly Lazy<IEnumerable<LegacyBlob>> _blobs;

        internal LegacyComponent(LegacyMetadataComponent that)
        {
            Name = that.Name;
            // The lambdas keep the source component captured until each list is built.
            _props = Lazy.Create(() => that.Props.Select(it => new LegacyProperty(it)));
            _blobs = Lazy.Create(() => that.Blobs.Select(it => new LegacyBlob(it)));
        }

        public string Name { get; private set; }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }

        public IEnumerable<LegacyBlob> Blobs
        {
            get { return _blobs.Value; }
        }
    }
}
