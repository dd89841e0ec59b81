/*
 * Exposes a slice-projection media frame's slice, effective slice and rotation by reading and
 * writing them directly on the model. When the model changes, the listener hook forwards the
 * model's Slice, Rotation, Interaction and EffectiveSlice change notifications through this view
 * model, so bindings see model updates.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    public abstract class MediaFrameViewModelVolSliceProjection 
        : MediaFrameViewModelVolProjection
        , IMediaFrameViewModelVolSliceProjection
    {
        protected MediaFrameViewModelVolSliceProjection(MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
        {
        }


        #region overrides

        public new IMediaFrameVolSliceProjection Model
        {
            // The `as` cast yields null when the base model is not an
            // IMediaFrameVolSliceProjection, and the accessors below would then throw on
            // dereferencing Model.
            get => base.Model as IMediaFrameVolSliceProjection;
            set => base.Model = value;                      
        }

        #region overrides slice

        public OrientedRectangle Slice
        {
            get { return Model.Slice; }
            set
            {
                Model.Slice = value;
            }

        }

        #endregion

        #region overrides Effective slices

        public OrientedRectangle EffectiveSlice
        {
            get { return Model.EffectiveSlice; }
            set
            {
                Model.EffectiveSlice = value;

                // Unlike Slice and Rotation, this setter raises its own notification in addition
                // to the model pass-through attached below.
                RaisePropertyChanged(nameof(EffectiveSlice));
            }
        }

        #endregion

        #region overrides Rotation

        public Rotation Rotation
        {
            get { return Model.Rotation; }
            set
            {
                Model.Rotation = value;
            }
        }
        #endregion

        #endregion

        #region private


        #region OnModelChangedAttachListener

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            // Base listeners attach first; each attach below is skipped when Model is null.
            base.OnModelChangedAttachListener(listener);

            Model.InvokeOnInstanceIfNotNull(m =>
                listener.AttachPassThrough(m, i => i.Slice, this));
            
            Model.InvokeOnInstanceIfNotNull(m =>
                listener.AttachPassThrough(m, i => i.Rotation, this));

            // Interaction is forwarded even though this class declares no matching property.
            Model.InvokeOnInstanceIfNotNull(m =>
                listener.AttachPassThrough(m, i => i.Interaction, this));

            Model.InvokeOnInstanceIfNotNull(m => 
                listener.AttachPassThrough(m, i => i.EffectiveSlice, this));
        }

        #endregion

        #endregion
    }
}
