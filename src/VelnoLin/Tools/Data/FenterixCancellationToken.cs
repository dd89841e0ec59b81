namespace VelnoLin.Tools.Data
{
    /// <summary>
    /// Holds the cancel state of an operation.
    /// Set <see cref="IsCancelled"/> to request a cancellation, that the associated operation
    /// should react upon.
    /// </summary>
    internal class FenterixCancellationToken
    {
        private bool _isCancelled;

        internal bool IsCancelled { get => _isCancelled; set => _isCancelled = value; }
    }
}
