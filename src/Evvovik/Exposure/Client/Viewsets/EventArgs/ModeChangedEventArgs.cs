namespace Evvovik.Exposure.Client.Viewsets.EventArgs
{
    using Enums;

    /// <summary>
    /// Tells the editor's screens which mode was left and which one was entered.
    /// </summary>
    public sealed class ModeChangedEventArgs : System.EventArgs
    {
        public ModeChangedEventArgs(Mode oldValue, Mode newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Mode OldValue { get; }

        public Mode NewValue { get; }
    }
}
