using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
	/// <summary>
	/// Wraps System.Lazy so that each child collection is materialised once, on first access, and
	/// then cached.
	/// </summary>
	internal static class Lazy
	{
		public static System.Lazy<IEnumerable<T>> Create<T>(Func<IEnumerable<T>> ctor)
		{
			// ToList forces the query to run once, so later enumerations reuse the same wrapper
			// objects instead of building new ones on each pass.
			return new System.Lazy<IEnumerable<T>>(() => ctor().ToList());
		}
	}

	/// <summary>
	/// Represents a BLOB element within the legacy metadata tree.
	/// </summary>
	public class LegacyBlob
	{
		private readonly LegacyMetadataBLOB _that;

		internal LegacyBlob(LegacyMetadataBLOB that)
		{
			// The source element is kept so the BLOB stream is read from it on demand rather than
			// copied into this wrapper.
			_that = that;
			Name = that.Name;
		}

		/// <summary>
		/// Gets the binary BLOB data.
		/// </summary>
		public Stream GetBlobStream()
		{
			// The same stream instance from the source element is returned on every call; its
			// position is not reset here.
			return _that.RawBlob;
		}

		/// <summary>
		/// Gets the name of the BLOB.
		/// </summary>
		public string Name { get; private set; }
	}

	/// <summary>
	/// Represents a component element within the legacy metadata tree.
	/// </summary>
	public class LegacyComponent
	{
		private readonly Lazy<IEnumerable<LegacyProperty>> _props;
		private readonly Lazy<IEnumerable<LegacyBlob>> _blobs;
		/// <summary>
		/// Only the name is read eagerly; properties and BLOBs are wrapped the first time they are
		/// read.
		/// </summary>
		internal LegacyComponent(LegacyMetadataComponent that)
		{
			Name = that.Name;

			// The lambda captures the source element, so it stays reachable until the lazy value
			// has been built.
			_props = Lazy.Create(() => from it in that.Props select new LegacyProperty(it));
			_blobs = Lazy.Create(() => from it in that.Blobs select new LegacyBlob(it));
		}

		/// <summary>
		/// Gets the name of the component. 
		/// </summary>
		/// <remarks>
		/// Sidexis defines specific identifiers as the components name.
		/// However, there is no documentation available which use-case is behind each name.
		/// Also, these specific identifier can be application specific (eg. if an extension handles this component).
		/// Therefore we expose this as a string without further considerations at the moment. 
		/// </remarks>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the properties of the component.
		/// </summary>
		public IEnumerable<LegacyProperty> Props
		{
			get { return _props.Value; }
		}

		/// <summary>
		/// Gets the blobs of the component.
		/// </summary>
		public IEnumerable<LegacyBlob> Blobs
		{
			get { return _blobs.Value; }
		}
	}

	/// <summary>
	/// Represents a composite element within the legacy metadata tree.
	/// </summary>
	public class LegacyComposite
	{
		private readonly Lazy<IEnumerable<LegacyProperty>> _props;
		private readonly Lazy<IEnumerable<LegacyComponent>> _components;
		private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

		/// <summary>
		/// Sub-composites are wrapped lazily too, so a deep tree is only built as far as callers
		/// walk it.
		/// </summary>
		internal LegacyComposite(LegacyMetadataComposite that)
		{
			Name = that.Name;

			_props = Lazy.Create(() => from it in that.Props select new LegacyProperty(it));
			// "Cn" holds the component children and "Cs" the composite children of the source
			// element.
			_components = Lazy.Create(() => from it in that.Cn select new LegacyComponent(it));
			_composites = Lazy.Create(() => from it in that.Cs select new LegacyComposite(it));
		}

		/// <summary>
		/// Gets the name of the composite. 
		/// </summary>
		/// <remarks>
		/// Sidexis defines specific identifiers as the composites name.
		/// However, there is no documentation available which use-case is behind each name.
		/// Also, these specific identifier can be application specific (eg. if an extension handles this composite).
		/// Therefore we expose those as a string without further considerations at the moment. 
		/// </remarks>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the properties of the composite.
		/// </summary>
		public IEnumerable<LegacyProperty> Props
		{
			get { return _props.Value; }
		}

		/// <summary>
		/// Gets the components of the composite.
		/// </summary>
		public IEnumerable<LegacyComponent> Components
		{
			get { return _components.Value; }
		}

		/// <summary>
		/// Gets the sub composites of this composite.
		/// </summary>
		public IEnumerable<LegacyComposite> Composites
		{
			get { return _composites.Value; }
		}
	}

	/// <summary>
	/// Represents a property element within the legacy metadata tree.
	/// </summary>
	public class LegacyProperty
	{
		private readonly Lazy<IEnumerable<LegacyProperty>> _props;
		/// <summary>
		/// Properties can nest; child properties are wrapped lazily, like the other tree elements.
		/// </summary>
		internal LegacyProperty(LegacyMetadataProperty that)
		{
			Key = that.Key;
			Value = that.Value;

			_props = Lazy.Create(() => from it in that.PropProps select new LegacyProperty(it));
		}

		/// <summary>
		/// Gets the key of the property.
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Gets the value of  the property.
		/// </summary>
		public string Value { get; private set; }

		/// <summary>
		/// Gets the child properties of the property.
		/// </summary>
		public IEnumerable<LegacyProperty> Props
		{
			get { return _props.Value; }
		}
	}

	/// <summary>
	/// Represents the legacy metadata root.
	/// </summary>
	public class LegacyRoot
	{
		private readonly Lazy<IEnumerable<LegacyProperty>> _props;
		private readonly Lazy<IEnumerable<LegacyComponent>> _components;
		private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

		/// <summary>
		/// The root has no name; it exposes only the three child collections of the scan.
		/// </summary>
		internal LegacyRoot(LegacyMetadataScan that)
		{
			_props = Lazy.Create(() => from it in that.Props select new LegacyProperty(it));
			_components = Lazy.Create(() => from it in that.Cn select new LegacyComponent(it));
			_composites = Lazy.Create(() => from it in that.Cs select new LegacyComposite(it));
		}

		/// <summary>
		/// Gets the properties of the metadata.
		/// </summary>
		public IEnumerable<LegacyProperty> Props
		{
			get { return _props.Value; }
		}

		/// <summary>
		/// Gets the components of the metadata.
		/// </summary>
		public IEnumerable<LegacyComponent> Components
		{
			get { return _components.Value; }
		}

		/// <summary>
		/// Gets the composites of the metadata root.
		/// </summary>
		public IEnumerable<LegacyComposite> Composites
		{
			get { return _composites.Value; }
		}
	}
}
