using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.LatestDevices
{
    /// <summary>
    /// Remembers per classic take type which X-ray device model was used last, stored per station.
    /// </summary>
    public class LatestXRayDeviceConfigModel
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;

        private List<XRayDeviceItem> _xRayDeviceItemList;

        public LatestXRayDeviceConfigModel(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;
            _xRayDeviceItemList = new List<XRayDeviceItem>();
            // Loaded at construction, so the list reflects the stored state before any lookup.
            LoadConfiguration();
        }

        /// <summary>
        /// Retrieves the <see cref="XRayDeviceItem"/> for a specific classic take type
        /// </summary>
        /// <param name="classicTakeType">The classic take type string</param>
        /// <returns>The <see cref="XRayDeviceItem"/>instance for the searched classic take type, null if the take type is not present in the configured list</returns>
        public XRayDeviceItem GetItemForClassicTakeType(string classicTakeType)
        {
            // SingleOrDefault throws if two entries share a take type;
            // UpdateOrCreateXRayDeviceItem keeps one entry per type.
            return _xRayDeviceItemList.SingleOrDefault(it => it.ClassicTakeType == classicTakeType);
        }

        /// <summary>
        /// Indicates whether the configuration is empty.
        /// </summary>
        /// <returns>True if the configuration is empty, false if taske types with the used device are configured</returns>
        public bool IsConfigEmpty()
        {
            // Empty after loading when nothing was stored or the stored list was null.
            return _xRayDeviceItemList.Any() == false;
        }

        /// <summary>
        /// Updates or creates a <see cref="XRayDeviceItem"/> for a classic type within the list configured by this configuration model.
        /// </summary>
        /// <param name="searchedItem">The searched <see cref="XRayDeviceItem"/> for which the existing entry within the configured list should be updated or created.
        /// </param>
        public void UpdateOrCreateXRayDeviceItem(XRayDeviceItem searchedItem)
        {
            // Matching is by exact take type string, case-sensitive.
            XRayDeviceItem xRayDeviceItemFromConfig = GetItemForClassicTakeType(searchedItem.ClassicTakeType);
            if (xRayDeviceItemFromConfig == null)
            {
                // The passed object itself is stored, so later changes by the caller alter the
                // list until the next reload.
                _xRayDeviceItemList.Add(searchedItem);
            }
            else
            {
                xRayDeviceItemFromConfig.DeviceModelName = searchedItem.DeviceModelName;
            }
            // Saved on every update, then reloaded from storage.
            SaveConfiguration();
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        private void LoadConfiguration()
        {
            XRayDeviceConfiguration xRayDeviceConfiguration =
                _fenterixConfiguration.LoadStationSpecificConfigurationFor<XRayDeviceConfiguration>();

            // Null stored list becomes empty so the other methods never see null.
            _xRayDeviceItemList = xRayDeviceConfiguration.XRayDeviceItemList ?? new List<XRayDeviceItem>();
        }

        /// <summary>
        /// Saves and restores the configuration.
        /// </summary>
        private void SaveConfiguration()
        {
            XRayDeviceConfiguration xRayDeviceConfiguration = new XRayDeviceConfiguration
            {
                XRayDeviceItemList = _xRayDeviceItemList
            };
            _fenterixConfiguration.StoreStationSpecificConfigurationFor(xRayDeviceConfiguration);

            //load configuration after saving, for restoring data...
            LoadConfiguration();
        }
    }
}
