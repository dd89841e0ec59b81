using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Write access to persistence state, kept apart from the public model contract.
    /// </summary>
    public interface IMediaBaseModelInternal
    {
        /// <summary>
        /// Raised after the underlying data changes, so holders can refresh derived state.
        /// </summary>
        event Action Updated;

        Guid Guid { get; set; }
        MediaBaseDto MediaBase { get; }

        /// <summary>
        /// Attaches the given media base instance (which may or may not already be attached)
        /// to the underlying Media tree node.
        /// </summary>
        void AttachMediaBase(MediaBaseDto mediaBase);

        /// <summary>
        /// Set-only here, while the public model exposes the matching getters.
        /// </summary>
        bool? WasCreatedOnSite { set; }

        MediaState State { set; }

        /// <summary>
        /// Changes the descriptor on the underlying data tree.
        /// We need this method, as sometimes a descriptor has to be switched out.
        /// E.g. see the segmentation implementation.
        /// </summary>
        void ChangeDescriptor(IMediaBaseDescriptorModel newDescriptor);
    }
}
