namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A closed outline through its anchors (e.g. a drawn region or a spline hull).
    /// </summary>
    public interface IFreeHandAnnotationModel : IAnchoredAnnotationModel
    {
    }
}
