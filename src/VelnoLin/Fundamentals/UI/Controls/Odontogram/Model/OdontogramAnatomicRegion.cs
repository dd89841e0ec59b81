namespace VelnoLin.Fundamentals.UI.Controls.Odontogram.Model
{
    /// <summary>
    /// One tooth of the tooth chart, with the number shown for it under the chart scheme in use.
    /// </summary>
    public class OdontogramAnatomicRegion
    {
        public OdontogramAnatomicRegion(OdontogramAnatomicRegionName logicalName, string localizedToothNumber)
        {
            LogicalName = logicalName;
            LocalizedToothNumber = localizedToothNumber;
        }

        public OdontogramAnatomicRegionName LogicalName { get; }

        public string LocalizedToothNumber { get; }
    }
}
