/*
 * Declares the media comparison view model contract: a read-only collection of frame view models
 * with a change event, two mode flags and a write-only visible count.
 */
using System;
using System.Collections.ObjectModel;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare.Contracts;

namespace Evvovik.Presentation.MediaCompare.Contracts
{
    /// <summary>
    /// Implementers take both generic roles, so one object serves as the model's view model and as
    /// a summary container target.
    /// </summary>
    public interface IMediaCompareViewModel : IViewModel<IMediaCompareModel>,
        IDataTarget<IMediaSummaryContainer>
    {
        event EventHandler MediaFramesChanged;
        ReadOnlyObservableCollection<IMediaFrameViewModel> MediaFrames { get; }
        bool IsInFrameAdjustmentMode { get; set; }

        /// <summary>
        /// Read-only here, unlike the settable adjustment mode.
        /// </summary>
        bool IsFocusSynchronized { get; }

        /// <summary>
        /// The number of frames the view shows; it is handed on to the model.
        /// </summary>
        int ElementsVisible { set; }
    }
}
