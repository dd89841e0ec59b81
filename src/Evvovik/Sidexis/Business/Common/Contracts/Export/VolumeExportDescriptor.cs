/*
 * Holds the settings of one volume export: target directory, exported media name, DICOM export
 * format, the ExportFileFormatFacescanObj flag, and whether a third-party export runs and under
 * which profile name. Every value sits in a readonly field set only by the constructor, so the
 * object cannot change once built. It carries more settings than SidexisVolumeExportDescriptor
 * while implementing the same IVolumeExportDescriptor and IIdentifyable interfaces.
 */
using System;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public class VolumeExportDescriptor : IVolumeExportDescriptor, IIdentifyable
    {
        private readonly Guid _guid;
        private readonly string _exportDirectory;
        private readonly string _exportedMediaName;
        private readonly VolumeDicomExportFormat _volumeDicomExportFormat;
        private readonly bool _exportFileFormatFacescanObj;
        private readonly bool _enableThirdPartyVolumeExport;
        private readonly string _thirdPartyVolumeExportProfileName;

        public VolumeExportDescriptor(string exportDirectory, string exportedMediaName, VolumeDicomExportFormat volumeDicomExportFormat, bool exportFileFormatFacescanObj, bool enableThirdPartyVolumeExport, string thirdPartyVolumeExportProfileName)
        {
            // A fresh Guid per instance identifies this request through IIdentifyable
            // independently of its settings; equal arguments still give different Guids.
            _guid = Guid.NewGuid();
            _exportDirectory = exportDirectory;
            _exportedMediaName = exportedMediaName;
            _volumeDicomExportFormat = volumeDicomExportFormat;
            _exportFileFormatFacescanObj = exportFileFormatFacescanObj;
            _enableThirdPartyVolumeExport = enableThirdPartyVolumeExport;
            _thirdPartyVolumeExportProfileName = thirdPartyVolumeExportProfileName;
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public string ExportDirectory
        {
            get { return _exportDirectory; }
        }

        public string ExportedMediaName
        {
            get { return _exportedMediaName; }
        }

        public VolumeDicomExportFormat DicomExportFormat
        {
            get { return _volumeDicomExportFormat; }
        }

        public bool ExportFileFormatFacescanObj
        {
            get { return _exportFileFormatFacescanObj; }
        }

        public bool EnableThirdPartyVolumeExport
        {
            get { return _enableThirdPartyVolumeExport; }
        }

        /// <summary>
        /// Stored exactly as passed, null included; nothing here ties it to
        /// EnableThirdPartyVolumeExport being true.
        /// </summary>
        public string ThirdPartyVolumeExportProfileName
        {
            get { return _thirdPartyVolumeExportProfileName; }
        }
    }
}
