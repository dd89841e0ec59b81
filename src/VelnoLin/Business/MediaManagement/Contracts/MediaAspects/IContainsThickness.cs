/*
 * Aspect for media elements with a settable thickness value.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    public interface IContainsThickness
    {
        double Thickness { get; set; }
    }
}
