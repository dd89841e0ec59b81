/*
 * Loads, stores and migrates the metadata record of a volume, identified by its GUID, in one
 * namespace looked up when the gateway is built. Loading asks the namespace for a VolumeMetadata
 * record and passes MigrateVolumeMetadataV1 as the migration function. It then maps the record's
 * Data into a new VolumeMetadataContainer, while storing maps a container back into a new record.
 * The migration rebuilds an old-layout document by filling placeholders in an embedded XML
 * template with values read from fixed XPath locations.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    internal class VolumeMetadataGateway
    {
        /// <summary>
        /// Set only in the constructor; every load, store and error path goes through this one
        /// namespace.
        /// </summary>
        private readonly INamespace _namespace;

        public VolumeMetadataGateway(INamespaceLocator namespaceLocator)
        {
            _namespace = namespaceLocator.GetNamespaceFor("FENTERIX.Internal.MediaBaseModel");
        }

        /// <summary>
        /// Same as TryLoadVolumeMetadataContainer, but a missing record throws
        /// FenterixMissingDataException. The message names the virtual path under PDATA.
        /// </summary>
        public VolumeMetadataContainer LoadVolumeMetadataContainer( Guid volumeGuid )
        {
            VolumeMetadataContainer container = TryLoadVolumeMetadataContainer( volumeGuid );
            if (container == null)
            {
                // The path is built only when the record is absent, from the same GUID and type
                // pair that the load used.
                string path = _namespace.GetVirtualPath( volumeGuid, typeof(IMediaBaseModel), typeof(VolumeMetadata) );
                throw new FenterixMissingDataException( @"Missing metadata file PDATA\" + path);
            }
            return container;
        }

        public VolumeMetadataContainer TryLoadVolumeMetadataContainer(Guid volumeGuid)
        {
            VolumeMetadata volumeMetadata = (VolumeMetadata)_namespace
                .DoLoadWithMigration( volumeGuid, typeof(IMediaBaseModel), typeof(VolumeMetadata), new Func<XDocument, XDocument>(MigrateVolumeMetadataV1) );
			// A null record yields null instead of an exception, so callers choose how to handle
			// absence; LoadVolumeMetadataContainer turns it into FenterixMissingDataException.
			if (volumeMetadata == null)
			{
				return null;
			}
			VolumeMetadataContainer result = new VolumeMetadataContainer();
			// Mirrors container.Map() in StoreVolumemetadataContainer, so a stored container and a
			// reloaded one travel through the same Data shape.
			result.Map(volumeMetadata.Data);
			return result;
        }

        public void StoreVolumemetadataContainer(VolumeMetadataContainer container, Guid volumeGuid )
        {
            // A fresh record is built on each call; only the mapped Data is kept, not the
            // container object.
            VolumeMetadata volumeMetadata = new VolumeMetadata
            {
                Data = container.Map()
            };
            
            _namespace.StoreMetadataFor(volumeMetadata, typeof(IMediaBaseModel), volumeGuid );
        }

        private static XDocument MigrateVolumeMetadataV1(XDocument input)
        {
            XElement boneReferenceValueElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/BoneReferenceValue");
            // BoneReferenceValue directly under VolumeMetadata marks the old layout, and a
            // document without it is returned unchanged.
            if (boneReferenceValueElement == null)
            {
                return input;
            }
            // Once the marker is found, every element below must be present, because each one's
            // Value is read without a null check when the template is filled.
            XElement panoramaCurveAutoadjustedElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/PanoramaCurveAutoadjusted");
            XElement voxelCountXElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelCountX");
            XElement voxelCountYElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelCountY");
            XElement voxelCountZElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelCountZ");
            XElement voxelSizeXElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelSizeX");
            XElement voxelSizeYElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelSizeY");
            XElement voxelSizeZElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/VoxelSizeZ");
            XElement bitsPerVoxelElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/BitsPerVoxel");
            XElement dataBitsPerVoxelElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/VolumeHeaderDto/DataBitsPerVoxel");
            XElement splineDataElement = input.XPathSelectElement("/Collection/MetaData/VolumeMetadata/SplineData");

            // The template must be embedded in the assembly of VolumeModel, under that type's
            // namespace prefix.
            string templateResourceName = typeof(VolumeModel).Namespace + ".VolumeMetadataMigrationTemplate.Versioned.V1.xml";

            using (Stream schemeStream = typeof(VolumeModel).Assembly.GetManifestResourceStream( templateResourceName ))
            using (StreamReader reader = new StreamReader( schemeStream ))
            {
                // Placeholders are replaced as plain text before parsing, so each value lands in
                // the template verbatim. SplineData's child nodes are serialized and joined, so
                // children <P>1</P> and <P>2</P> fill {SplineDataChildren} with
                // "<P>1</P><P>2</P>".
                XDocument doc = XDocument.Parse( reader.ReadToEnd()
                                                       .Replace( "{BoneReferenceValue}", boneReferenceValueElement.Value )
                                                       .Replace( "{PanoramaCurveAutoadjusted}", panoramaCurveAutoadjustedElement.Value )
                                                       .Replace( "{VoxelCountX}", voxelCountXElement.Value )
                                                       .Replace( "{VoxelCountY}", voxelCountYElement.Value )
                                                       .Replace( "{VoxelCountZ}", voxelCountZElement.Value )
                                                       .Replace( "{VoxelSizeX}", voxelSizeXElement.Value )
                                                       .Replace( "{VoxelSizeY}", voxelSizeYElement.Value )
                                                       .Replace( "{VoxelSizeZ}", voxelSizeZElement.Value )
                                                       .Replace( "{BitsPerVoxel}", bitsPerVoxelElement.Value )
                                                       .Replace( "{DataBitsPerVoxel}", dataBitsPerVoxelElement.Value )
                                                       .Replace( "{SplineDataChildren}",
                                                                 string.Concat( splineDataElement.Nodes()
                                                                                              .Select( xNode => xNode.ToString() ) ) ) );

                // The parsed template is a new document that replaces the input as the migration
                // result.
                return doc;
            }
        }
    }
}
