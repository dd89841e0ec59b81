/*
 * Flat record of a media descriptor keyed by logical name, with category and classification enums,
 * display and X-ray flags, default anatomic regions as one string, an icon path and per-culture
 * localizations.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaDescriptorImExport
    {
        public string LogicalName { get; set; }

        public MediaCategory Category { get; set; }

        public MediaClassification Classification { get; set; }

        public string DefaultAnatomicRegions { get; set; }

        public bool IsDisplayable { get; set; }

        public bool IsXRay { get; set; }

        public string ClassicTakeType { get; set; }

        public string IconPath { get; set; }

        public List<MediaDescriptorLocalizationImExport> DescriptorLocalizations { get; set; }
    }
}
