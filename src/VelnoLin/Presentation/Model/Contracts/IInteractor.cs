using System;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Contracts
{
    /// <summary>
    /// An interactor of a media frame: a prioritized, promotable item that an interactor group sorts by
    /// priority and disposes when it removes it.
    /// </summary>
    public interface IInteractor : IPrioritizedPromotableItem, IDisposable
    {
    }
}
