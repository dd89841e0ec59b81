using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    /// <summary>
    /// Holds the information of a <see cref="VolumeMediaData"/> instance.
    /// </summary>
    public sealed class VolumeMediaInfo : MediaInfo
    {
        /// <summary>
        /// ViewInfo starts unset; it is filled in later through SupplyViewInformation, possibly
        /// never.
        /// </summary>
        internal VolumeMediaInfo(
            Guid guid,
            string name,
            DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid) :
            base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }

        /// <summary>
        /// Gets the <see cref="VolumeViewInfo"/> which belongs to this volume media.
        /// </summary>
        public VolumeViewInfo ViewInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether optional view information about a volume is available.
        /// </summary>
        public bool HasViewInfos
        {
            get
            {
                // False until SupplyViewInformation has been called with a non-null value.
                return ViewInfo != null;
            }
        }

        /// <summary>
        /// Can be called again and replaces the previous view info; passing null makes HasViewInfos
        /// false.
        /// </summary>
        internal void SupplyViewInformation(VolumeViewInfo viewInfo)
        {
            ViewInfo = viewInfo;
        }
    }
}
