/*
 * Event type carrying the characteristics of a dock-able view to hide.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class HideDockAbleViewEvent: FenterixEvent<IDockAbleViewCharacteristics> {}
}
