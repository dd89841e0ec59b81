using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Presentation.Common.Contracts.Text;
using VelnoLin.Presentation.Common.Text;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Presentation.Scenes3D;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Presentation.Scenes3D.Rendering;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// What displaying media needs: the frames of the media (each under the interface of its kind), their view models (each under the name of its frame's
    /// class, which the view model factory resolves) with the volume, mesh and text input adapters that they take,
    /// and the spline computations of the panorama curves; the renderer factories of the frames and of the media, which the
    /// render service gets (the print preview's reports and the workspaces' exports render frames through it, the previews media).
    /// </summary>
    public class BootstrapperPresentationConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IMediaFrameFactory, MediaFrameFactory>();
            // The frame factory resolves a new frame by the interface of its kind.
            container.Register<IMediaFrameRasterImageModel, MediaFrameRasterImageModel>();
            container.Register<IMediaFrameVol3DModel, MediaFrameVol3DModel>();
            container.Register<IMediaFrameVolPanoramaModel, MediaFrameVolPanoramaModel>();
            container.Register<IMediaFrameVolSliceModel, MediaFrameVolSliceModel>();
            container.Register<IMediaFrameVolSliceCurvedModel, MediaFrameVolSliceCurvedModel>();
            container.Register<IMediaFrameVolThickSliceModel, MediaFrameVolThickSliceModel>();

            // A factory for each view model that takes one, so that the creation hooks it adds run on its own frames only.
            container.Register<IMediaFrameViewModelFactory, MediaFrameViewModelFactory>();
            container.Register<IMediaFrameViewModel, MediaFrameRasterImageViewModel>(typeof(MediaFrameRasterImageModel).ToString());
            container.Register<IMediaFrameViewModel, MediaFrameVol3DViewModel>(typeof(MediaFrameVol3DModel).ToString());
            container.Register<IMediaFrameViewModel, MediaFrameVolPanoramaViewModel>(typeof(MediaFrameVolPanoramaModel).ToString());
            container.Register<IMediaFrameViewModel, MediaFrameVolSliceViewModel>(typeof(MediaFrameVolSliceModel).ToString());
            container.Register<IMediaFrameViewModel, MediaFrameVolSliceCurvedViewModel>(typeof(MediaFrameVolSliceCurvedModel).ToString());
            container.Register<IMediaFrameViewModel, MediaFrameVolThickSliceViewModel>(typeof(MediaFrameVolThickSliceModel).ToString());
            container.Register<IMediaFrameVol3DViewModel, MediaFrameVol3DViewModel>();
            container.Register<IVolumeModelAdapter, VolumeModelAdapter>();
            container.Register<IMeshModelAdapter, MeshModelAdapter>();
            container.Register<ITextInputProvider, TextInputProvider>();

            container.RegisterSingletonInstance<ISplineComputationFactory, SplineComputationFactory>();
            container.RegisterSingletonInstance<IMediaFrameViewCapability, MediaFrameViewCapability>();
        }

        public override void InitializeComponents(IFenterixContainer container)
        {
            container.Resolve<IRenderServiceRegistrar>().RegisterRendererFactory(container.Resolve<MediaFrameModelRendererFactory>());
            container.Resolve<IRenderServiceRegistrar>().RegisterRendererFactory(container.Resolve<MediaBaseModelRendererFactory>());
        }
    }
}
