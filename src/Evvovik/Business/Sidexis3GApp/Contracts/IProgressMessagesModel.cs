using System.Collections.Generic;
using System.ComponentModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Manages <see cref="IProgressModel"/> objects.
    /// </summary>
    public interface IProgressMessagesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a copy of the current progress status messages.
        /// </summary>
        /// <returns>A copy of the current progress status messages. Changes to the collection itself will not effect the original progress messages list.</returns>
        IList<IProgressModel> GetCurrentProgressesCopy();
    }
}
