/*
 * Builds an ISplineComputation from spline data and a sampling value.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public interface ISplineComputationFactory
    {
        ISplineComputation Create(PanoramaRegion splineData, double sampling);
    }
}
