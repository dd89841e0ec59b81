using VelnoLin.Business.PatientManagement.Contracts.Notifications;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Serves list items by index. Structural changes arrive through CollectionChanged, and property
  /// changes through INotifyPropertyChanged.
  /// </summary>
  public interface IListDataProvider<T> : INotifyPropertyChanged
  {
    /// <summary>
    /// Flag to indicate if paging is implemented and in use
    /// </summary>
    bool UsesPaging { get; }

    /// <summary>
    /// Number of items available
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Retrieves the item at the specified index
    /// </summary>
    T TryGetDataAt(int index);

    /// <summary>
    /// Retrieves the item at the specified index, async
    /// </summary>
    Task<T> TryGetDataAtAsync(int index);

    Task InitializeAsync();

    #region Events

    /// <summary>
    /// The arguments add a first-item selection flag to the standard collection change data.
    /// </summary>
    event EventHandler<PatientCollectionChangedEventArgs> CollectionChanged;

    #endregion Events
  }
}
