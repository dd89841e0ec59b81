/*
 * Abstract base for interactions that derives from InteractionBase and adds nothing; its protected
 * constructor allows creation only through subclasses.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Tools.Extensions;
    using Tools.Extensions.Logging;

    public abstract class PointBasedMeasurementInteraction : InteractionBase
    {
        protected PointBasedMeasurementInteraction()
        { }
    }
}
