/*
 * Extends the catalog contract with media selection, workspace navigation and an open-media model,
 * so one object serves both as catalog and as open-media adapter. INotifyPropertyChanged and
 * IDisposable are restated here, though IMediaCatalogModelBase already brings them in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;

namespace Evvovik.Business.MediaManagement.Contracts
{
    public interface IMediaManagementModel : IMediaCatalogModelBase, INotifyPropertyChanged, IDisposable, IOpenMediaModelAdapter
    {
        /// <summary>
        /// These are two separate flags rather than one value, so the contract allows both to be
        /// true or both to be false.
        /// </summary>
        bool IsDentalChartFDI { get; }

        bool IsDentalChartADA { get; }

        IOpenMediaModel OpenMediaModel { get; }

        void SelectMedia(IEnumerable<IMediaSummaryContainer> mediaSummaries);

        void DeselectAllMedia();

        void OpenSuitableWorkspace();

        void OpenPatientSelectionWorkspace();

        event Action SelectedMediaModelsStateReseted;
    }
}
