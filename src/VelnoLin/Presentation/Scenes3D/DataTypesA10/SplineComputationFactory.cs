/*
 * Creates spline computations on request, each built from a region and a sampling step and already
 * sampled by the SplineComputation constructor.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
    public class SplineComputationFactory : ISplineComputationFactory
    {
        /// <summary>
        /// Creates a new spline computation.
        /// </summary>
        public ISplineComputation Create(PanoramaRegion splineData, double sampling)
        {
            return new SplineComputation(splineData, sampling);
        }
    }
}
