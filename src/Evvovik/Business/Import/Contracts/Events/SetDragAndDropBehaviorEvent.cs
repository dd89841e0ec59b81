using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with false while a step of the import (file dialog, patient selection) must not take dropped files, and
    /// with true when dropping onto the import list is allowed again.
    /// </summary>
    public class SetDragAndDropBehaviorEvent : FenterixEvent<bool>
    {
    }
}
