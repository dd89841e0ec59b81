/*
 * Gives typed access to stored metadata for an anchor object, keyed by the Guid that a function
 * supplied by the caller reads from the anchor. Store, check and delete calls go straight to the
 * inner namespace. Loading metadata that has binary data takes a second path. The stored XML is
 * captured during a migrating load. A reflection walk then pairs the metadata object's properties
 * with XML elements of the same name. Each List<byte[]> property is filled by loading, through the
 * chunk service, the stream keys that the XML lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Data.Services.Contracts.Base;
using Evvovik.Api.Common.V2.Metadata;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    static class SerializableStreamHelper
    {
        public static void ProcessSerializableStreams(XNode sourceXml, object metadata, Func<string, byte[]> loadStreamData)
        {
            // The root metadata object stands for the first node under /Collection/MetaData, and
            // its properties are matched against that node's child elements.
            var currentElement = sourceXml.XPathSelectElement("/Collection/MetaData").FirstNode;
            DoProcessSerializableStreams(metadata, currentElement, loadStreamData);
        }

        private static void DoProcessSerializableStreams(object currentInstance, XNode currentElement, Func<string, byte[]> loadStreamData)
        {
            // Properties with no matching child element are skipped. The value is read through a
            // delegate rather than once, so that after a missing list is created, later reads see
            // the new list.
            foreach (var prop in currentInstance.GetType().GetProperties().Select(it => new { Children = currentElement.XPathSelectElements(it.Name), it.PropertyType, Value = (Func<object>)(() => it.GetValue(currentInstance)), Prop = it}).Where(it => it.Children.Any()).ToList())
            {
                // no processing for byte[]
                if (prop.PropertyType == typeof(byte[])) { continue; }

                // there are serializable streams that need to be handled
                if (prop.PropertyType == typeof(List<byte[]>))
                {
                    if (prop.Value() == null)
                    {
                        prop.Prop.SetValue(currentInstance, Activator.CreateInstance(prop.PropertyType));
                    }

                    // Two or more elements named like the property each hold one stream key. A
                    // single element instead holds its keys in SerializableStream children, so one
                    // Images element with three SerializableStream entries yields three loads.
                    foreach (var streamKey in (prop.Children.Count() > 1 ? prop.Children : prop.Children.Single().XPathSelectElements("SerializableStream")).Select(it => it.Value).ToList())
                    {
                        var bytes = loadStreamData(streamKey);
                        prop.PropertyType.GetMethod("Add").Invoke(prop.Value(), new object[] { bytes });
                    }
                    continue;
                }

                // regular serializable relations have to be processed recursively (as long as they aren't simple value types)
                if (!prop.PropertyType.IsValueType && prop.PropertyType != typeof(string))
                {
                    DoProcessSerializableStreams(prop.Value(), prop.Children.Single(), loadStreamData);
                }
            }
        }
    }

    internal class MetadataGateway<TAnchor, TMetadata> : IMetadataGateway<TAnchor, TMetadata>
    {
        private readonly IChunkService _chunkService;

        private readonly Namespace _inner;
        private readonly Func<TAnchor, Guid> _getId;
        private readonly bool _containsBinaryData;

        public MetadataGateway(IChunkService chunkService, Namespace inner, Func<TAnchor, Guid> getId, bool containsBinaryData)
        {
            _chunkService = chunkService;
            _inner = inner;
            _getId = getId;
            _containsBinaryData = containsBinaryData;
        }

        /// <summary>
        /// A new instance stands in when nothing is stored. With binary data, the byte lists of the
        /// metadata are filled from the streams that the stored XML names.
        /// </summary>
        public TMetadata TryLoadMetadataFor(TAnchor target)
        {
            if (!_containsBinaryData)
            {
                // Without binary data a plain load is enough. A null result is replaced by a new
                // instance, so this path does not return null.
                return (TMetadata) _inner.TryLoadMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata)) ?? Activator.CreateInstance<TMetadata>();
            }

            // The stored document is kept on the way through, unchanged, so that the streams it
            // names can be read into the loaded object.
            XDocument storedXml = null;
            var metadata = (TMetadata) _inner.DoLoadWithMigration(_getId(target), typeof(TAnchor), typeof(TMetadata), xml => storedXml = xml);
            if (metadata == null)
            {
                return Activator.CreateInstance<TMetadata>();
            }

            // Each stream key found in the XML is turned into a byte array by the chunk service.
            SerializableStreamHelper.ProcessSerializableStreams(storedXml, metadata, streamKey => _chunkService.LoadStreamAndConvertToArray(streamKey));
            return metadata;
        }

        public bool HasMetadataFor(TAnchor target)
        {
            return _inner.HasMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata));
        }

        public void StoreMetadataFor(TAnchor target, TMetadata metadata)
        {
            _inner.StoreMetadataFor(metadata, typeof(TAnchor), _getId(target));
        }

        public void DeleteMetadataFor(TAnchor target)
        {
            _inner.DeleteMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata));
        }
    }
}
