using System;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Represents the classic take type info based on modality type and image kind of a media.
    /// </summary>
    public class MediaInfoItemClassicTakeType : NotifyPropertyChangedBase
    {
        private readonly bool _isFdi;
        private readonly IMediaBaseModel _mediaRoot;

        public MediaInfoItemClassicTakeType(string key, bool isFdi, IMediaBaseModel mediaRoot, INotifyPropertyChangedListenerAttachOnly listener)
        {
            Key = key;
            _isFdi = isFdi;
            _mediaRoot = mediaRoot;

            // Only EffectiveRegion is observed; a change raises Value again so the localized take
            // type is re-read from the media.
            listener.Attach(_mediaRoot, mbm => mbm.EffectiveRegion, OnMediaAttributesChanged);
        }

        /// <summary>
        /// The key of the media info item. Single Source of Truth.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The value of the media info item. Synchronized thread-safe since it can also be edited by a presenter.
        /// </summary>
        public object Value => _mediaRoot.GetLocalizedClassicTakeType(_isFdi);

        /// <summary>
        /// The name of the controller for the resource management (e.g EditButton).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Signature takes no arguments so it can serve as the listener callback.
        /// </summary>
        private void OnMediaAttributesChanged()
        {
            RaisePropertyChanged(() => Value);
        }
    }
}
