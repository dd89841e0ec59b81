/*
 * Core contract for the view model of one media frame over an IMediaFrameModel, covering title,
 * placement, zoom and panning, annotations, the filter chain with its contrast, brightness and
 * gamma settings, and interaction state. Input reaches it through ProcessEvent.
 * SetInteractionDevice attaches the device that provides capture and asynchronous calls.
 * Interactors come from creation functions that receive the frame model and are removed by type.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.Input;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>
    /// Implements both the editable and the read-only view-model contracts over the same
    /// IMediaFrameModel type.
    /// </summary>
    public interface IMediaFrameViewModel : IViewModel<IMediaFrameModel>, IReadOnlyViewModel<IMediaFrameModel>
    {
        string Title { get; set; }
        string AnatomicRegionString { get; }
        /// <summary>
        /// Width, Height, X and Y are all settable doubles that place and size the frame.
        /// </summary>
        double Width { get; set; }
        double Height { get; set; }
        double X { get; set; }
        double Y { get; set; }
        #region ZOOM & PANNING
        double Zoom { get; set; }
        /// <summary>
        /// Limits and default for Zoom, held in the same RangeWithDefault form that the filter
        /// settings below use.
        /// </summary>
        RangeWithDefault<double> ZoomRange { get; }
        Vector Panning { get; set; }
        /// <summary>
        /// Settable canvas position of the focus point, unlike FocusPoint below, which can only be
        /// read.
        /// </summary>
        Point FocusPointInCanvas { get; set; }
        IFenterixFocusPoint FocusPoint { get; }
        bool HasFinding { get; }
        #endregion
        #region ANNOTATIONS

        /// <summary>
        /// ReadOnlyObservableCollection raises change notifications from its underlying collection
        /// but offers callers no add or remove.
        /// </summary>
        ReadOnlyObservableCollection<IAnnotationModel> Annotations { get; }

        #endregion
        #region FILTERS
        /// <summary>
        /// The contrast, brightness and gamma values and both flags below sit in this filter
        /// region.
        /// </summary>
        IEnumerable<IFilterChainElement> Filters { get; }

        #region CONTRAST

        double Contrast { get; set; }
        /// <summary>
        /// [-1;1]
        /// </summary>
        RangeWithDefault<double> ContrastRange { get; }

        #endregion

        #region BRIGHTNESS

        double Brightness { get; set; }

        /// <summary>
        /// [-1;1]
        /// </summary>
        RangeWithDefault<double> BrightnessRange { get; }

        #endregion

        #region GAMMA

        double Gamma { get; set; }

        /// <summary>
        /// [0;1]
        /// </summary>
        RangeWithDefault<double> GammaRange { get; }

        #region INVERSION

        /// <summary>
        /// This contract only reads inversion and gives no way to change it, the same as
        /// ApplyPseudoColors.
        /// </summary>
        bool ApplyInversion { get; }

        #endregion
        #region PSEUDOCOLOR

        bool ApplyPseudoColors { get; }

        #endregion
        #endregion
        #endregion

        ContextMenuConfig ContextMenuConfig { get; }

        #region INTERACTION

        IInteraction Interaction { get; }
        Cursor InteractionCursor { get; }
        /// <summary>
        /// Unlike InteractionCursor, this flag has a setter, so callers can switch the interaction
        /// on or off.
        /// </summary>
        bool InteractionActive { get; set; }
        /// <summary>
        /// In some use cases this is false, but the SceneInteractor still needs to process input events.
        /// </summary>
        bool SceneInteractorIsResponsible { get; set; }
        /// <summary>
        /// Lets a caller ask whether this frame handles a given interaction before routing it here.
        /// </summary>
        bool HandlesInteraction(IInteraction interaction);
        void SetInteractionDevice(IInteractionDevice device);
        void ProcessEvent(InputEvent e);
        /// <summary>
        /// Takes a factory, not an instance, so the interactor is created from this frame's
        /// IMediaFrameModel.
        /// </summary>
        void AddInteractor(Func<IMediaFrameModel, IInteractor> interactorCreationFunc);
        /// <summary>
        /// Finds the interactor by its Type instead of by instance and returns a bool.
        /// </summary>
        bool RemoveInteractor(Type interactorType);
        /// <summary>
        /// Hook to call when the anatomic regions change, with AnatomicRegionString as the related
        /// read-only text.
        /// </summary>
        void OnAnatomicRegionsChanged();
        #endregion

        IFilterProgressManager GetProgressManager();
    }
}
