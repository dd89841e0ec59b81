using System;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>Which of the editor's frames were replaced.</summary>
    internal sealed class SelectedFramesChangedEventArgs : EventArgs
    {
        public SelectedFramesChangedEventArgs(SelectedFrames selectedFrames)
        {
            SelectedFrames = selectedFrames;
        }

        public SelectedFrames SelectedFrames { get; }
    }

    /// <summary>
    /// The action the editor calls when it is closed (applied or cancelled); the caller of the editor sets it.
    /// </summary>
    internal sealed class CallbackWrapper
    {
        public Action<object> Callback { get; set; }
    }
}
