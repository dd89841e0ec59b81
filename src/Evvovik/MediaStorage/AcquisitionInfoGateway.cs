/*
 * Reads and writes the raw acquisition record kept as metadata on a media model, inside one
 * namespace that the constructor resolves. TryGetAcquisitionInfoSource checks the namespace for
 * four record types in a fixed priority order. It wraps the first one it finds in an
 * AcquisitionInfoSource, or returns null. GetAcquisitionInfoSource uses that lookup and, when
 * nothing is stored, builds a DICOM record from a reader's header buffer instead.
 * SaveExternalMetadata goes the other way and stores the model's current raw record under
 * whichever of the same four types it matches.
 */
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.MediaStorage
{
    public class AcquisitionInfoGateway
    {
        /// <summary>
        /// Metadata namespace that holds the raw acquisition data
        /// </summary>
         public const string CodecNamespace = "Evvovik.Business.Codecs";
        private readonly INamespace _namespace;

        public AcquisitionInfoGateway(INamespaceRepository namespaceRepository)
        {
            // The namespace is resolved once here, and every later load, probe and store in this
            // class goes through it.
            _namespace = namespaceRepository.GetNamespaceFor(CodecNamespace);
        }

        /// <summary>The try get acquisition info source.</summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <returns>The <see cref="AcquisitionInfoSource" />.</returns>
        public AcquisitionInfoSource TryGetAcquisitionInfoSource(IMediaBaseModel mediaBaseModel)
        {
            Assertion.NotNull(mediaBaseModel, () => mediaBaseModel);

            // AcquisitionInfoS42 has the highest priority. When a DicomRawInfo record is also
            // stored, that fact is passed on as the source's import flag, so the S42 conversion
            // can tell the two cases apart.
            if (_namespace.HasMetadataFor<IMediaBaseModel, AcquisitionInfoS42>(mediaBaseModel))
            {
                var csAcquisitionInfo = _namespace.LoadMetadataFor<IMediaBaseModel, AcquisitionInfoS42>(mediaBaseModel);
                var isSecond = _namespace.HasMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaBaseModel);
                return new AcquisitionInfoSource(csAcquisitionInfo, isSecond);
            }
            // The remaining types are checked in this order and the first match wins. A model that
            // carries several of them only yields the first.
            if (_namespace.HasMetadataFor<IMediaBaseModel, AcquisitionRawInfo>(mediaBaseModel))
            {
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, AcquisitionRawInfo>(mediaBaseModel));
            }
            if (_namespace.HasMetadataFor<IMediaBaseModel, EvvovikTiffRawInfo>(mediaBaseModel))
            {
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, EvvovikTiffRawInfo>(mediaBaseModel));
            }
            if (_namespace.HasMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaBaseModel))
            {
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaBaseModel));
            }
            // Null means none of the four record types is stored for the model;
            // GetAcquisitionInfoSource treats that as the signal to fall back.
            return null;
        }

        public AcquisitionInfoSource GetAcquisitionInfoSource(IMediaBaseModel mbm, DicomReader dicomReader)
        {
            var ret = TryGetAcquisitionInfoSource(mbm);
            if (ret != null)
            {
                return ret;
            }
            // Volume models get a volume header type; every other model is treated as a raster
            // image.
            DicomHeaderType dht = ((mbm is IVolumeModel) ? DicomHeaderType.DHT_VOLUME : DicomHeaderType.DHT_RASTERIMAGE);
            return new AcquisitionInfoSource(new DicomRawInfo(dicomReader.GetHeaderBuffer(), dht));
        }


        internal void SaveExternalMetadata(IMediaBaseModel model)
        {
            // The four type checks are independent ifs rather than else-ifs. A record that matches
            // none of them, or is null, is not stored at all.
            var arInfo = model.GetAcquisitionRawInfo();
            if (arInfo is AcquisitionInfoS42)
            {
                _namespace.StoreMetadataFor(model, arInfo as AcquisitionInfoS42);
            }
            if (arInfo is EvvovikTiffRawInfo)
            {
                _namespace.StoreMetadataFor(model, arInfo as EvvovikTiffRawInfo);
            }
            if (arInfo is DicomRawInfo)
            {
                _namespace.StoreMetadataFor(model, arInfo as DicomRawInfo);
            }
            if(arInfo is AcquisitionRawInfo)
            {
                _namespace.StoreMetadataFor(model, arInfo as AcquisitionRawInfo);
            }
        }
    }
}
