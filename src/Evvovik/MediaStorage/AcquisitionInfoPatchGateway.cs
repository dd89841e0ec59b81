using System;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// Loads and stores the correction of a medium's acquisition info as typed metadata of the medium, in its own
    /// metadata namespace beside the raw acquisition data of <see cref="AcquisitionInfoGateway"/>.
    /// </summary>
    public class AcquisitionInfoPatchGateway : IAcquisitionInfoPatchGateway
    {
        /// <summary>
        /// Metadata namespace that holds the acquisition info patches.
        /// </summary>
        public const string MetadataNamespace = "Evvovik.Business.AcquisitionInfoPatch";

        private readonly INamespaceRepository _namespaceRepository;

        public AcquisitionInfoPatchGateway(INamespaceRepository namespaceRepository)
        {
            _namespaceRepository = namespaceRepository;
        }

        public AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(IMediaBaseModel mediaBaseModel) => TryLoadAcquisitionInfoPatch(mediaBaseModel.Guid);

        public AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(Guid mediaGuid) =>
            (AcquisitionInfoPatch)Namespace.TryLoadMetadataFor(mediaGuid, typeof(IMediaBaseModel), typeof(AcquisitionInfoPatch));

        public void StorePatch(IMediaBaseModel mediaBaseModel, AcquisitionInfoPatch acquisitionInfoPatch) =>
            Namespace.StoreMetadataFor(acquisitionInfoPatch, typeof(IMediaBaseModel), mediaBaseModel.Guid);

        private INamespace Namespace => _namespaceRepository.GetNamespaceFor(MetadataNamespace);
    }
}
