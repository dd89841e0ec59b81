/*
 * Answers read-only questions about viewsets: whether a media item belongs to one, and which scan
 * model and image guids share its viewset. It also lists all templates or those for a device,
 * finds a template by logical name, and finds viewset scan models for an order or a media list.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetQueryService
    {
        bool IsMediaPartOfViewset(Guid mediaGuid);
        bool IsMediaPartOfViewset(IMediaBaseModelRoot mediaBaseModel);
        IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(Guid mediaGuid);
        IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(IMediaBaseModel media);
        IReadOnlyCollection<ViewsetTemplateDto> GetAllViewsetTemplates();
        ViewsetTemplateDto TryGetViewsetTemplateWithLogicalName(string logicalName);
        /// <summary>
        /// The templates whose boxes all take media that the device acquires.
        /// </summary>
        IReadOnlyCollection<ViewsetTemplateDto> GetViewsetTemplatesForDevice(IDeviceModel deviceModel);
        IScanModel TryGetViewsetScanModel(IOrderModel order);
        IList<IScanModel> FindViewsetScanModels(IList<IMediaBaseModel> mediaList);
    }
}
