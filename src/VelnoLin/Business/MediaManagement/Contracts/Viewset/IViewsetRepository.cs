/*
 * Stores viewset metadata on scan models, addressed either by the model or by its guid, with
 * operations to load, check, save and delete it. It also lists the media summaries that a viewset
 * contains, and attaches, detaches or reads a viewbox DTO as order metadata.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetRepository
    {
        ViewsetDto LoadMetadata(IScanModel model);
        ViewsetDto LoadMetadata(Guid scanModelGuid);
        bool HasMetadata(IScanModel model);
        void SaveMetadata(IScanModel model, ViewsetDto metaData);
        void SaveMetadata(Guid scanModelGuid, ViewsetDto metaData);
        void DeleteMetadata(IScanModel model);
        IEnumerable<IMediaSummaryContainer> GetContainedMediaSummaries(ViewsetDto viewsetDto);
        void AttachViewBoxDtoAsMetadata(IOrderModel orderModel, ViewBoxDto viewBoxDto);
        void DetachViewBoxDtoAsMetadata(IOrderModel orderModel, ViewBoxDto viewBoxDto);
        ViewBoxDto TryGetViewBoxDtoFromOrderMetaData(IOrderModel orderModel);
    }
}
