/*
 * Labeled widget measurement with a settable length, a read-only unit and a Guid identity.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{    
    public interface ILengthMeasurementModelBase : ILabeledAnnoation, IWidgetAnnotationModel
    {
        double Length { get; set; }

        LengthUnit LengthUnit { get; }

        System.Guid Guid { get; }
    }
}
