/*
 * Holds the settings of one volume export: target directory, exported media name and the
 * ExportFileFormatFacescanObj flag. All values are readonly fields fixed by the constructor, so an
 * instance never changes after it is built.
 */
using System;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public class SidexisVolumeExportDescriptor : IVolumeExportDescriptor, IIdentifyable
    {
        private readonly Guid _guid;
        private readonly string _exportDirectory;
        private readonly string _exportedMediaName;
        private readonly bool _exportFileFormatFacescanObj;

        public SidexisVolumeExportDescriptor(string exportDirectory, string exportedMediaName, bool exportFileFormatFacescanObj)
        {
            // Guid.NewGuid gives each descriptor its own identity, so two descriptors built from
            // equal arguments still carry different Guids.
            _guid = Guid.NewGuid();
            _exportDirectory = exportDirectory;
            _exportedMediaName = exportedMediaName;
            _exportFileFormatFacescanObj = exportFileFormatFacescanObj;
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

        public bool ExportFileFormatFacescanObj
        {
            get { return _exportFileFormatFacescanObj; }
        }
    }
}
