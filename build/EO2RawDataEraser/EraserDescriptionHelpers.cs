/*
 * Builds the description returned by GetDescription: the plugin GUID, a title and one data
 * category with a default retention of 180 days. That category's GUID is the one Erase accepts.
 */
using System.Collections.Generic;

namespace Evvovik.EO2RawDataEraser
{
    using Evvovik.Api.RawDataEraser.V2;

    public static class EraserDescriptionHelpers
    {
        public static EraserDescription EraserPluginDescription
        {
            // Creates new objects on every read, so a caller changing the result does not affect
            // later reads.
            get
            {
                return new EraserDescription
                {
                    Guid = EraserConfig.Eraser,
                    Title = "ORTHOPHOS SL",
                    DataCategories =
                        new List<DataCategoryDescription>
                        {
                            GetRawDataDescription()
                        }
                };
            }
        }

        private static DataCategoryDescription GetRawDataDescription()
        {
            return new DataCategoryDescription
            {
                Guid = EraserConfig.EraserCategory,
                Title = "Corrected Raw Images PAN",
                DefaultRetentionPeriodInDays = 180,
            };
        }
    }
}
