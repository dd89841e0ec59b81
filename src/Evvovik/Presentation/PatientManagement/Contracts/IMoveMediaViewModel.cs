/*
 * Contract for a media-moving view model with a header, a current step and a cancel command.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IMoveMediaViewModel
    {
        string Header { get; }

        /// <summary>
        /// Typed as object, so the step can hold any content.
        /// </summary>
        object Step { get; }

        IFenterixCommand CancelCommand { get; }

        /// <summary>
        /// Supplies a close callback and the media to act on.
        /// </summary>
        void Initialize(Action handleClose, IMediaBaseModel selectedMedia);
    }
}
