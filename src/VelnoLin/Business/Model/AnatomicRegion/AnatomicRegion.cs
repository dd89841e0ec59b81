using VelnoLin.Tools.Types;
using VelnoLin.Business.Model.Contracts;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public class AnatomicRegion : IAnatomicRegion
    {
        private readonly string _localizedToothNumber;
        private readonly AnatomicRegionName _logicalName;

        internal AnatomicRegion(AnatomicRegionName logicalName, string localizedToothNumber)
        {
            _logicalName = logicalName;
            _localizedToothNumber = localizedToothNumber;
        }

        public string LocalizedToothNumber
        {
            get { return _localizedToothNumber; }
        }

        public AnatomicRegionName LogicalName
        {
            get { return _logicalName; }
        }

        /// <summary>
        /// Equality uses only the logical name; two regions with different tooth numbers compare
        /// equal. A non-AnatomicRegion argument yields null and is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return LogicalName == (obj as AnatomicRegion)?.LogicalName;
        }

        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, keeping equal regions in the same bucket.
            return LogicalName.GetHashCode();
        }

        /// <summary>
        /// The region of a tooth number or region name (see <see cref="AnatomicRegionExtensions.CreateFromString"/>).
        /// </summary>
        public static AnatomicRegion CreateFromString(string region, bool isDentalSchemaFdi)
        {
            return AnatomicRegionExtensions.CreateFromString(region, isDentalSchemaFdi);
        }

        public IAnatomicRegion CloneAnatomicRegion()
        {
            // A null tooth number throws here.
            return new AnatomicRegion(LogicalName, LocalizedToothNumber.Clone() as string);
        }

        /// <summary>
        /// The tooth number of a region name ("11" for Tooth11); throws for a name that is no tooth.
        /// </summary>
        public static string EnumToClassicRegion(AnatomicRegionName regionName)
        {
            return AnatomicRegionExtensions.EnumToClassicRegion(regionName);
        }

        /// <summary>
        /// The regions as they are shown: the tooth numbers in the site's dental schema, separated by commas.
        /// </summary>
        public static string BuildAnatomicRegionString(ClassicRegionCollection classicRegions, bool isDentalSchemaFdi)
        {
            return classicRegions.ToLocalizedCsv(isDentalSchemaFdi);
        }
    }
}
