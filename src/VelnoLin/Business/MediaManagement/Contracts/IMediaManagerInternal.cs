using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Tree operations kept away from public callers.
    /// </summary>
    public interface IMediaManagerInternal
    {
        /// <summary>
        /// The out collection lists every medium the change touched, so the caller can refresh or
        /// invalidate them.
        /// </summary>
        void HideMedia(IMediaBaseModel model, 
                              out IReadOnlyCollection<Guid> modifiedMediaGuids);
        
        void UnHideMedia(IMediaBaseModel model, 
                                out IReadOnlyCollection<Guid> modifiedMediaGuids);

        void DeleteMedia(IMediaBaseModel model,
                                out IReadOnlyCollection<Guid> modifiedMediaGuids);

        void RestoreMedia(IMediaBaseModel model, 
                                 out IReadOnlyCollection<Guid> modifiedMediaGuids);

        /// <summary>
        /// The subtree root depends on the kind of the given model.
        /// </summary>
        IMediaBaseModel GetSpecializedSubtreeRoot(IMediaBaseModel model);

        IMediaBaseModel GetRoot(IMediaBaseModel model);

        // Solving the following problem:
        // Pano has a child pano: in that case, all pano nodes need to be included but no scan-models
        // On the other hand, a scan has a child scan: in that case we need to include all scan but no pano nodes
        // Determined by the state of "model"! So cannot be done in a local fashion.
        IList<IMediaBaseModel> GetSubtree(IMediaBaseModel model, System.Func<IMediaBaseModel, IMediaBaseModel> subtreeRootSelector);

        /// <summary>
        /// Same as GetAllItemsOfPathToRoot but also includes the model itself.
        /// </summary>
        IList<IMediaBaseModel> GetSelfAndAllItemsOfPathToRoot(IMediaBaseModel model);

        IList<IMediaBaseModel> GetAllItemsOfPathToRoot(IMediaBaseModel model);

        IMediaBaseModelRoot GetModelRootMediaModel(Guid mediaGuid);

        IMediaBaseModel GetModelMediaModel(VelnoLin.Data.Dto.MediaBaseDto mediaBaseDto);

        IEnumerable<VelnoLin.Data.Dto.MediaBaseDto> GetChildren(VelnoLin.Data.Dto.MediaBaseDto mediaBaseDto);
    }
}
