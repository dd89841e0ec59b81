namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A distance measured between anchors, shown in the frame's length unit.
    /// </summary>
    public interface ILengthMeasurementModel : ILengthMeasurementModelBase
    {
    }
}
