/*
 * Abstract base that makes each subclass supply a WPF Cursor through CustomCursor.
 */
using System.Windows.Input;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    public abstract class CustomInteraction : InteractionBase
    {
        public abstract Cursor CustomCursor();
    }
}
