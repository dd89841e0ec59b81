/*
 * Configuration object wrapping a settable list of device items; TypeIdentifier returns a constant
 * name that identifies this configuration kind under IVersionableConfiguration.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    public class XRayDeviceConfiguration : IVersionableConfiguration
    {
        public List<XRayDeviceItem> XRayDeviceItemList { get; set; }

        #region Implementation of IVersionableConfiguration

        public string TypeIdentifier
        {
            get { return "XRayDeviceConfiguration"; }
        }

        #endregion
    }
}
