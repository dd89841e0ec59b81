using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Exposure.Common.Viewsets;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The exposure's viewset templates on the media share. The server's template synchronizer renders the icons of
    /// new template descriptors, and the client's selection, editor and viewset views hold WPF types, which Mono lacks;
    /// those jobs are followed through the code.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ExposureTests
    {
        private sealed class Sensor : DeviceModelBase
        {
            private readonly IList<IMediaBaseDescriptorModel> _supportedMedia;

            public Sensor(params string[] supportedMedia)
            {
                _supportedMedia = supportedMedia.Select(logicalName => (IMediaBaseDescriptorModel)new MediaBaseDescriptorModel(
                    new MediaBaseDescriptorDto { LogicalName = logicalName }, LoggerService.GetInstance())).ToList();
            }

            public override string Name => "Sensor";
            public override Uri PreviewImage => null;
            public override IDeviceState CurrentState => new DeviceStateModel { State = DeviceState.Ready };
            public override bool CheckAvailability(IOrderModel orderModel) => true;
            public override IList<IMediaBaseDescriptorModel> GetSupportedMedia() => _supportedMedia;
            public override int GetRequiredSpace(string descriptorLogicalName) => 0;
        }

        /// <summary>
        /// The full-mouth (FMX) selection offers a device the stored templates whose boxes all take media that the
        /// device acquires: the server's default templates (stored as the synchronizer stores them on first start) to an
        /// intraoral sensor, a template that also holds an extraoral box only to a device that takes both.
        /// </summary>
        [Fact]
        public void TheFmxSelectionOffersADeviceTheStoredTemplatesWhoseBoxesItAcquires()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(new MediaShare(), new VirtualStorageLocationProvider(),
                LoggerService.GetInstance())), LoggerService.GetInstance());
            var configuration = typeof(DefaultTemplateSynchronizer).Assembly
                .GetManifestResourceStream("Evvovik.Exposure.Common.Viewsets.Resources.ViewsetTemplateConfiguration.xml").ToViewsetTemplateConfig();
            configuration.Templates.Add(new ViewsetTemplateDto
            {
                AssociatedMediaDescriptorName = "Viewset.XRay2D.Intraoral.Template1",
                ViewBoxes = { new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Intraoral" }, new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Extraoral" } }
            });
            chunks.SaveViewsetTemplateConfiguration(configuration);
            var viewsetQueryService = new ViewsetQueryService(null, null, null, new ViewsetDataService(chunks), null, LoggerService.GetInstance());

            Assert.Equal(new[] { "Viewset.XRay2D.Intraoral.Bitewings", "Viewset.XRay2D.Intraoral.Anteriors" },
                viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Intraoral")).Select(template => template.AssociatedMediaDescriptorName));
            Assert.Empty(viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Extraoral")));
            Assert.Equal(3, viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Intraoral", "xray2d.extraoral")).Count);
        }
    }
}
