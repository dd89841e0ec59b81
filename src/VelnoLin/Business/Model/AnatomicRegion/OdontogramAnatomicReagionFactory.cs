/*
 * Builds the odontogram models for a full chart, using either the 20 numbers of a mixed dentition
 * or the 32 of a permanent one. Each number is parsed into an AnatomicRegion with the site's FDI
 * chart setting and then mapped by logical name onto OdontogramAnatomicRegionName.
 */
namespace VelnoLin.Business.Model.AnatomicRegion
{
    using VelnoLin.Business.SiteManagement.Contracts;
    using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class OdontogramAnatomicReagionFactory
    {
        public static IEnumerable<OdontogramModel> Create(bool isMixedDention)
        {
            // Stays false when no site manager is set, so every number is then parsed with the FDI
            // flag off.
            bool isDentalchartFdi = false;

            if (SiteFactory.GetInstance().SiteManager != null)
            {
                isDentalchartFdi = SiteFactory.GetInstance().SiteManager.IsDentalChartFDI;
            }

            // List order is kept in the result; for example, the permanent list yields 32 models,
            // the first built from "18" and the ninth from "21".
            var anatomicRegions = (isMixedDention ? "55,54,53,52,51,61,62,63,64,65,85,84,83,82,81,71,72,73,74,75" :
                                                                    "18,17,16,15,14,13,12,11,21,22,23,24,25,26,27,28,48,47,46,45,44,43,42,41,31,32,33,34,35,36,37,38")
                                                                   .Split(',')
                                                                   .Select(anatomicRegion => AnatomicRegionExtensions.CreateFromString(anatomicRegion, isDentalchartFdi))
                                                                   .ToList();
            var result = new List<OdontogramModel>();
            foreach (AnatomicRegion anatomicRegion in anatomicRegions)
            {
                // The region's logical name must spell an OdontogramAnatomicRegionName member; a
                // single miss throws and discards the whole list.
                if (!Enum.TryParse<OdontogramAnatomicRegionName>(anatomicRegion.LogicalName.ToString(), out var regionName))
                {
                    throw new InvalidOperationException("Conversion not Supported");
                }
                result.Add(new OdontogramModel(anatomicRegion, regionName, anatomicRegion.LocalizedToothNumber));
            }
            return result;
        }
    }
}
