/*
 * Defines how a media frame's state is mapped through DataMapper. A version 1 map names thirteen
 * scalar properties and the Annotations and Filters collections, each with callbacks that test and
 * add mapped items. It also registers actions to run after mapping in each direction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public abstract partial class MediaFrameBase : NotifyPropertyChangedBase, IMediaFrameModelInternal, IMediaFrameModel, IAnnotationHost, IInteractionHost, INotifyPropertyChanged, IFilterHost, IFilterInitialize, IIdentifyable, IMixinHost, IClosable, ISessionPersistenceAware
    {
        /// <summary>
        /// Registers the map under version number 1 and a fixed type-name string, then chains the
        /// members and hooks onto the value that DefineMap returns.
        /// </summary>
        private static void DefineMapV1()
        {
            // Both lists take a test callback and an add callback. Filters also gets
            // ClearMappedFilters, while Annotations passes null in that slot.
            DataMapper.DefineMap<MediaFrameBase>(1, "VelnoLin.Business.Model.MediaFrame.Base.MediaFrameBase", true)
                .Prop(i => i.Brightness)
                .Prop(i => i.Contrast)
                .Prop(i => i.LengthUnit)
                .Prop(i => i.FocusPoint)
                .Prop(i => i.Gamma)
                .Prop(i => i.Height)
                .Prop(i => i.Panning)
                .Prop(i => i.Title)
                .Prop(i => i.Width)
                .Prop(i => i.X)
                .Prop(i => i.Y)
                .Prop(i => i.Zoom)
                .Prop(i => i.DisplayFocus)
                .List<IAnnotationModel, IAnnotationModel>(i => i.Annotations, IsMappedAnnotation, AddMappedAnnotation, null, true)
                .List<IFilterChainElement, IFilterChainElement>(i => i.Filters, IsMappedFilter, AddMappedFilter, ClearMappedFilters, true)
                .ActionFrom(AfterMapFrom)
                .ActionTo(AfterMapTo);
        }
    }
}
