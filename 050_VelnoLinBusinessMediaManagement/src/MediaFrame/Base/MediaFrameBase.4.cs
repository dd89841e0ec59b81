using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public abstract partial class MediaFrameBase
        : 
        NotifyPropertyChangedBase,
        IMediaFrameModelInternal,
        IMediaFrameModel,
        IAnnotationHost,
        IInteractionHost,
        INotifyPropertyChanged,
        IFilterHost,
        IFilterInitialize,
        IIdentifyable,
        IMixinHost,
        IClosable,
        ISessionPersistenceAware
    {
    }
}
