using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Callbacks.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view model LightDeskWorkspaceViewModel, as the modules and views use it.
    /// </summary>
    public interface ILightDeskWorkspaceViewModel : IViewModel<ILightDeskWorkspaceModel>, IDataTarget<IMediaSummaryContainer>
    {
        ILightDeskElementViewModel CurrentElement { get; set; }

        IFenterixUICommand<Vector> CurrentFramePanCommand { get; }

        IFenterixUICommand<double> CurrentFrameZoomCommand { get; }

        /// <summary>The size that the view shows the desk at.</summary>
        Size LightDeskSize { get; set; }

        /// <summary>
        /// Requests of the view model to its view, e.g. to bring an element into sight.
        /// </summary>
        IObservable<IRequest> ViewRequests { get; }

        void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor);

        void MoveElement(ILightDeskElementViewModel element, double x, double y);

        void ElementEdited();
    }
}
