/*
 * Wraps a key/value pair from legacy metadata. Nested properties form a tree that is wrapped one
 * level at a time on the first access to Props and cached afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    public class LegacyProperty
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;

        internal LegacyProperty(LegacyMetadataProperty that)
        {
            Key = that.Key;
            Value = that.Value;
            _props = Lazy.Create(() => that.PropProps.Select(it => new LegacyProperty(it)));
        }

        public string Key { get; private set; }
        public string Value { get; private set; }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }
    }
}
