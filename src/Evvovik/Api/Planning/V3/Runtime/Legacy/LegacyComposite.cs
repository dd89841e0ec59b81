/*
 * Wraps a legacy composite node that holds properties, components and nested composites. Each
 * child list is wrapped on first access and then cached, so a deep tree is converted only along
 * the branches that are actually read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Runtime.Legacy
{
    public class LegacyComposite
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;
        private readonly Lazy<IEnumerable<LegacyComponent>> _components;
        private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

        internal LegacyComposite(LegacyMetadataComposite that)
        {
            Name = that.Name;
            _props = Lazy.Create(() => that.Props.Select(it => new LegacyProperty(it)));
            _components = Lazy.Create(() => that.Cn.Select(it => new LegacyComponent(it)));
            // Nested composites are wrapped lazily, one level per first access to Composites.
            _composites = Lazy.Create(() => that.Cs.Select(it => new LegacyComposite(it)));
        }

        public string Name { get; private set; }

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
