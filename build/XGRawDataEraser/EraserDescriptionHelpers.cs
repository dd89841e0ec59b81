/*
 * Builds the fixed description the host reads for this eraser plugin. It has one eraser entry,
 * identified by the shared eraser GUID, which holds a single data category for corrected raw
 * images.
 */
using Evvovik.Api.RawDataEraser.V2;
using System.Collections.Generic;

namespace Evvovik.SidexisXGIntegration.RawDataEraser
{
    public static class EraserDescriptionHelpers
    {
        public static EraserDescription GetEraserPluginDescription()
        {
            return new EraserDescription()
            {
                Guid = EraserGuids.Eraser,
                Title = "GALILEOS / ORTHOPHOS XG 3D",
                DataCategories = new List<DataCategoryDescription>()
                {
                    GetRawDataDescriptions()
                }
            };
        }
        
        /// <summary>
        /// The 180-day default retention matches the fallback value that
        /// RawDataEraser.EnsureValidParameters uses when it receives no parameters.
        /// </summary>
        private static DataCategoryDescription GetRawDataDescriptions()
        {
            return new DataCategoryDescription()
            {
                Guid = EraserGuids.EraserCategory,
                Title = "Corrected Raw Images",
                DefaultRetentionPeriodInDays = 180,
            };
        }
    }
}
