/*
 * Holds either a ready acquisition info or exactly one raw record: S42, generic raw, DICOM or
 * Evvovik TIFF. GetAcquisitionInfo converts the raw record on its first call through the matching
 * converter and caches the result, so later calls return the same instance. A source with neither
 * a raw record nor a matching type yields a new empty AcquisitionInfo.
 */
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// We need to delay conversion raw to AcquisitionInfo till we know which MediaBaseModel this acquisition Info belongs to.
    /// </summary>
    public class AcquisitionInfoSource : IAcquisitionInfoSource
    {
        /// <summary>
        /// This is the conversion cache. It is set directly by the IAcquisitionInfo constructor, or
        /// filled in by the first GetAcquisitionInfo call.
        /// </summary>
        private IAcquisitionInfo _acquisitionInfo;
        /// <summary>
        /// Set only by the TIFF constructor that takes library parameters; it is forwarded to the
        /// TIFF converter and is null in every other case.
        /// </summary>
        private readonly XElement _libParamsTag;
        private readonly object _rawAcquisitionInfo;
        /// <summary>
        /// Only the S42 constructor sets this flag, and only the S42 conversion reads it.
        /// </summary>
        private readonly bool _isImport;

        /// <summary>
        /// With no record and no info, the first GetAcquisitionInfo call caches a new empty
        /// AcquisitionInfo.
        /// </summary>
        public AcquisitionInfoSource()
        {
        }

        /// <summary>
        /// If a non-null info is passed here, GetInternal never runs. A null info behaves like the
        /// parameterless constructor.
        /// </summary>
        public AcquisitionInfoSource(IAcquisitionInfo acquisitionInfo)
        {
            _acquisitionInfo = acquisitionInfo;
        }

        public AcquisitionInfoSource(AcquisitionInfoS42 acquisitionInfoS42, bool isImport = false)
        {
            _rawAcquisitionInfo = acquisitionInfoS42;
            _isImport = isImport;
        }

        public AcquisitionInfoSource(AcquisitionRawInfo acquisitionRawInfo)
        {
            _rawAcquisitionInfo = acquisitionRawInfo;
        }

        public AcquisitionInfoSource(DicomRawInfo dicomRawInfo)
        {
            _rawAcquisitionInfo = dicomRawInfo;
        }

        public AcquisitionInfoSource(EvvovikTiffRawInfo evvovikTiffRawInfo)
        {
            _rawAcquisitionInfo = evvovikTiffRawInfo;
        }

        public AcquisitionInfoSource(EvvovikTiffRawInfo evvovikTiffRawInfo, XElement libParamsTag)
        {
            _rawAcquisitionInfo = evvovikTiffRawInfo;

            _libParamsTag = libParamsTag;
        }

        /// <summary>
        /// Exposed untyped, so callers have to test the type themselves, as GetInternal does.
        /// </summary>
        public object RawAcquisitionInfo { get { return _rawAcquisitionInfo; } }

        /// <summary>
        /// The acquisition info converted from the raw record (see <see cref="GetAcquisitionInfo"/>).
        /// </summary>
        public IAcquisitionInfo AcquisitionInfo => GetAcquisitionInfo();

        /// <summary>
        /// No source here carries an unfiltered image of its own, so the model keeps the image it has.
        /// </summary>
        public FenterixRasterImage UnfilteredImage => null;

        public IAcquisitionInfo GetAcquisitionInfo()
        {
            // The ??= pattern converts on the first call only. Later calls return the cached
            // object even if it is an empty fallback.
            return _acquisitionInfo ?? (_acquisitionInfo = GetInternal());
        }

        private IAcquisitionInfo GetInternal()
        {
            // The type tests run in a fixed order and the first one that matches picks the
            // converter.
            var csAcquisitionInfo = RawAcquisitionInfo as AcquisitionInfoS42;
            if (csAcquisitionInfo != null)
            {
                return AcquisitionInfoS42Converter.ConvertToAcquisitionInfo(csAcquisitionInfo, _isImport);
            }
            var evvovikTiffRawInfo = RawAcquisitionInfo as EvvovikTiffRawInfo;
            if (evvovikTiffRawInfo != null)
            {
                return EvvovikTiffRawInfoConverter.ConvertToAcquisitionInfo(evvovikTiffRawInfo, _libParamsTag);
            }
            var dicomRawInfo = RawAcquisitionInfo as DicomRawInfo;
            if (dicomRawInfo != null)
            {
                return DicomRawInfoConverter.ConvertToAcquisitionInfo(dicomRawInfo);
            }
            var acqRawInfo = RawAcquisitionInfo as AcquisitionRawInfo;
            if (acqRawInfo != null)
            {
                return AcquisitionRawInfoConverter.ConvertToAcquisitionInfo(acqRawInfo);
            }
            // This is reached when no raw record is held or its type is none of the four.
            return new AcquisitionInfo();
        }
    }
}
