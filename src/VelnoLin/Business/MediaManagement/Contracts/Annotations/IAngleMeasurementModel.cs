/*
 * Labeled widget annotation carrying a settable measured angle.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IAngleMeasurementModel : ILabeledAnnoation, IWidgetAnnotationModel
    {
        double Angle { get; set; }
    }
}
