namespace VelnoLin.Business.MediaManagement.Interaction
{
    using Base;
    using Behavior.Contracts;
    using Behavior.Contracts.ControllerBehavior;
    using Behavior.Contracts.MediaBase;
    using Behavior.Contracts.PatientBase;
    using Behavior.Contracts.RadiationStandards;
    using Behavior.Contracts.UserBase;
    using DosisAreaProduct.Contracts;
    using Drawables.Contracts;
    using Drawables.Contracts.Appearance;
    using Drawables.Contracts.Base;
    using Events.Contracts.MediaBase;
    using Events.Contracts.Rendering;
    using Events.Contracts.UndoRedo;
    using ExposurePoints.Contracts;
    using ExposureSeries.Contracts;
    using GraphicsShapes.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Infrastructure.Core.Assertions;
    using RadiationStandards.Contracts;
    using Renderer.Contracts;
    using Services.NotificationService.Contracts;
    using Tools.Domain.Drawables;
    using Tools.Extensions.Container.Contracts;
    using Visualizations.Contracts;
    using Visualizations.Contracts.Factories;
    using Visualizations.Contracts.ImageProcessing;
    using Exceptions;
    using GeometryMathUtils.Contracts;
    using Tools.Extensions;
    using Tools.Extensions.Dispatcher.Contracts;
    using Tools.Extensions.Presentation.Contracts;
    using Tools.Extensions.Logging;

    public abstract class PointBasedMeasurementInteraction : InteractionBase
    {
        /// <summary>
        /// Concrete measurement interactions derive from this class; it adds no state or behaviour
        /// of its own beyond InteractionBase.
        /// </summary>
        protected PointBasedMeasurementInteraction()
        { }
    }
}
