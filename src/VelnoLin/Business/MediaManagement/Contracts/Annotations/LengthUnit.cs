namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The unit in which a frame measures lengths: one unit of the frame's own coordinates equals
    /// MappingFactor of LogicalUnit. A length unit never changes.
    /// </summary>
    public sealed class LengthUnit
    {
        public LengthUnit(double mappingFactor, LogicalUnit logicalUnit)
        {
            MappingFactor = mappingFactor;
            LogicalUnit = logicalUnit;
        }

        public double MappingFactor { get; }

        public LogicalUnit LogicalUnit { get; }

        public override bool Equals(object obj)
        {
            return obj is LengthUnit other && MappingFactor.Equals(other.MappingFactor) && LogicalUnit == other.LogicalUnit;
        }

        public override int GetHashCode()
        {
            return MappingFactor.GetHashCode() ^ (int)LogicalUnit;
        }

        public override string ToString()
        {
            return $"{MappingFactor} {LogicalUnit}";
        }
    }
}
