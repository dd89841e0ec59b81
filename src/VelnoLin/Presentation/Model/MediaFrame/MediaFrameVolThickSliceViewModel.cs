/*
 * Adapts a thick-slice volume frame model for the view layer. Thickness reads and writes straight
 * through to the underlying model. When listeners are attached for a model, the base class sets up
 * its own pass-throughs first, and then the model is linked as a pass-through source for this view
 * model's Thickness.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    public class MediaFrameVolThickSliceViewModel : MediaFrameViewModelVolSliceProjection, IMediaFrameVolThickSliceViewModel
    {
        #region Constructors

        public MediaFrameVolThickSliceViewModel(MediaFrameViewModelBaseDIArgs diArgs)
            : base(diArgs)
        {
        }

        #endregion

        #region Interface Implementations
        public double Thickness
        {
            get { return MediaFrameVolThickSliceModel.Thickness; }
            set
            {
                MediaFrameVolThickSliceModel.Thickness = value;
            }
        }
        #endregion

        #region Non-Public Properties
        /// <summary>
        /// Casts the base Model with as, so this is null when the model is not a thick-slice model,
        /// and Thickness then has no instance to use.
        /// </summary>
        private IMediaFrameVolThickSliceModel MediaFrameVolThickSliceModel
        {
            get
            {
                return this.Model as IMediaFrameVolThickSliceModel;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Attach-Down modification/filtering for sub-graph
        /// </summary>
        /// <param name="listener"></param>
        protected override void OnModelChangedAttachListener(Tools.Extensions.NotifyPropertyChanged.Contracts.INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            // The base attach runs before this one, so inherited pass-throughs exist first. The
            // selector names this view model's Thickness and ignores its own parameter.
            var lstnr = listener;

            // call base attach-down
            base.OnModelChangedAttachListener(lstnr);

            // Establish inter-connections between different model properties so they react on INotifyPropertyChanged (PTA)
            MediaFrameVolThickSliceModel.InvokeOnInstanceIfNotNull(mediaFrameVolThickSliceModel => lstnr.AttachPassThrough(mediaFrameVolThickSliceModel, frameVolThickSliceModel => Thickness, this));

        }
        #endregion
    }
}
