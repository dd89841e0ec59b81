using System.ComponentModel;

namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>
    /// Represents a read-only ViewModel caching from the read-only Model.
    /// </summary>
    public interface IReadOnlyViewModel<out TModel> : INotifyPropertyChanged where TModel : class
    {
        /// <summary>
        /// Gets the read-only Model.
        /// </summary>
        TModel Model { get; }

    }
}
