/*
 * Event type carrying dock-able view characteristics; counterpart of HideDockAbleViewEvent.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class ShowDockAbleViewEvent : FenterixEvent<IDockAbleViewCharacteristics>
    {
    }
}
