using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// What displaying media needs: the frames of the media, their view models and the spline computations of
    /// the panorama curves.
    /// </summary>
    public class BootstrapperPresentationConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(QuaraRix container)
        {
            container.RegisterSingletonInstance<IMediaFrameFactory, MediaFrameFactory>();

            // The creation hooks registered through the interceptor run in the same factory.
            container.Fluent(c => c.RegisterType<MediaFrameViewModelFactory>().SetRole<IMediaFrameViewModelFactory>().SetRole<IMediaFrameViewModelInterceptor>().Singleton());

            container.RegisterSingletonInstance<ISplineComputationFactory, SplineComputationFactory>();
        }
    }
}
