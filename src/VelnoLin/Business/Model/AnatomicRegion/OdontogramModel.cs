/*
 * Wraps an odontogram region, built by the base constructor from a logical name and localized
 * tooth number, together with a business anatomic region exposed read-only.
 */
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public class OdontogramModel : OdontogramAnatomicRegion
    {
        /// <summary>
        /// Assigned once in the constructor with no null check, so it may hold null.
        /// </summary>
        private readonly AnatomicRegion _anatomicRegion;

        public OdontogramModel(AnatomicRegion anatomicRegion, OdontogramAnatomicRegionName logicalName, string localizedToothNumber) : base(logicalName, localizedToothNumber)
        {
            _anatomicRegion = anatomicRegion;
        }

        public AnatomicRegion AnatomicRegion => _anatomicRegion;
    }
}
