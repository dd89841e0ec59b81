/*
 * Common media catalog view model contract over a class model implementing IMediaCatalogModelBase,
 * with property change notification.
 */
using System;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface IMediaCatalogViewModelBase<TModel> : IViewModel<TModel>
                                                        , INotifyPropertyChanged
                                                          where TModel : class, IMediaCatalogModelBase
    {
        /// <summary>
        /// Asks subscribers to clear their current selection.
        /// </summary>
        event EventHandler ResetSelectionRequired;
    }
}
