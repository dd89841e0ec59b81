/*
 * Immutable event data holding the entered text and a context object, both fixed at construction.
 */
using System;

namespace VelnoLin.Presentation.Common.Contracts.Text
{
    public class InputTextInteractionFinishedEventArgs : EventArgs
    {
        public InputTextInteractionFinishedEventArgs(string newText, object context)
        {
            NewText = newText;
            Context = context;
        }
        
        public string NewText { get; }
        public object Context { get; }
    }
}
