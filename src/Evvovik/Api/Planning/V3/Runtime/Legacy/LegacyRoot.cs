/*
 * Entry point into a legacy metadata scan. It mirrors LegacyComposite but has no name, and it
 * exposes the top-level properties, components and composites as lazily built, cached wrapper
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    public class LegacyRoot
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;
        private readonly Lazy<IEnumerable<LegacyComponent>> _components;
        private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

        internal LegacyRoot(LegacyMetadataScan that)
        {
            // The constructor only captures the scan in lambdas; none of the scan's members are
            // read until a property is first accessed.
            _props = Lazy.Create(() => that.Props.Select(it => new LegacyProperty(it)));
            _components = Lazy.Create(() => that.Cn.Select(it => new LegacyComponent(it)));
            _composites = Lazy.Create(() => that.Cs.Select(it => new LegacyComposite(it)));
        }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }

        public IEnumerable<LegacyComponent> Components
        {
            get { return _components.Value; }
        }

        public IEnumerable<LegacyComposite> Composites
        {
            get { return _composites.Value; }
        }
    }
}
