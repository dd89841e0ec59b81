/*
 * Displays information about a media frame given as the Context and exposes that frame's
 * MediaRoot. It raises a MediaRoot property change when the context is replaced, and also while
 * attached whenever the frame's own MediaRoot changes. A single injected listener is moved from
 * the old frame to the new one. Clone delegates to an injected factory instead of copying state.
 */
using System;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.MediaInfoWidgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    public class MediaFrameInfoWidget : WidgetModelBase<IMediaFrameModel>, IMediaFrameInfoWidget
    {
        #region [ Fields ]

        /// <summary>
        /// One listener reused across contexts; ContextChanged detaches it from the old frame
        /// before attaching it to the new one.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<MediaFrameInfoWidget> _cloneAction;

        #endregion

        #region [ CTor ]

        public MediaFrameInfoWidget(WidgetCategoryModel category, INotifyPropertyChangedListener notifyPropertyChangedListener, Func<MediaFrameInfoWidget> cloneAction)
            : base(FenterixWidgetIds.MediaFrameInfo, category)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _cloneAction = cloneAction;
        }

        #endregion

        #region [ Properties ]

        /// <summary>
        /// Null when there is no context.
        /// </summary>
        public IMediaBaseModel MediaRoot => Context?.MediaRoot;

        #endregion

        #region [ Methods ]

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            // Accepts any non-null frame, with no type filter.
            return context is not null;
        }

        public override IWidgetModel<IMediaFrameModel> Clone()
        {
            // Returns whatever the injected factory produces.
            return _cloneAction.InvokeIfNotNull();
        }

        protected override void ContextChanged(IMediaFrameModel oldValue, IMediaFrameModel newValue)
        {
            // Detaching first stops root changes on the old frame from raising notifications for
            // this widget.
            if (oldValue is not null)
                _notifyPropertyChangedListener.Detach(oldValue);

            // Raised even when newValue is null, so bindings show MediaRoot as null after a reset.
            OnMediaRootChanged();

            if (newValue is not null)
                _notifyPropertyChangedListener.Attach(newValue, mediaFrameModel => mediaFrameModel.MediaRoot, OnMediaRootChanged);
        }

        private void OnMediaRootChanged()
        {
            RaisePropertyChanged(nameof(MediaRoot));
        }

        #endregion
    }
}
