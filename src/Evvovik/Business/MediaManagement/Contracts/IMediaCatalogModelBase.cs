/*
 * Declares the contract for a catalog of media summaries that raises property-change notifications
 * and must be disposed. List changes are signalled through a parameterless event, while a separate
 * property reports the list count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Business.MediaManagement.Contracts
{
    public interface IMediaCatalogModelBase : INotifyPropertyChanged, IDisposable
    {
        event Action MediaSummaryListChanged;

        IMediaSummarySet MediaSummaryList { get; }

        int MediaSummaryListCount { get; }

        void TryUpdateItems();

        void DisplayMedia(IEnumerable<IMediaSummaryContainer> media);

        /// <summary>
        /// Callers can check this before calling DisplayMedia, but the contract itself does not
        /// enforce that order.
        /// </summary>
        bool CanDisplayMedia();
    }
}
