using System;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;

namespace SIDEXISNG.OptMan.Util
{
    public static class SlidaXGToSidexis4Converter
    {
        /// <summary>
        /// Maps the legacy ReceiveVolume value: "0", "1" and "2" give the three options. Any other
        /// number, null, empty or non-numeric text gives defaultExportOption. int.Parse accepts
        /// surrounding whitespace, so " 1" maps to Sidexis.
        /// </summary>
        public static SlidaExportOption TryConvertSlidaExportOption(string receiveVolumeXg, SlidaExportOption defaultExportOption)
        {
            try
            {
                var receiveValue = int.Parse(receiveVolumeXg);

                switch (receiveValue)
                {
                    case 0:
                        return SlidaExportOption.PartnerCanReceiveVolume;
                    case 1:
                        return SlidaExportOption.Sidexis;
                    case 2:
                        return SlidaExportOption.Thumbnail2D;
                    default:
                        return defaultExportOption;
                }
            }
            catch (Exception)
            {
                return defaultExportOption;
            }
        }
    }
}
