namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer
{
    /// <summary>
    /// Each handler moves one piece of context state as bytes. The Identifier tells handlers apart
    /// inside the data captured by the manager.
    /// </summary>
    public interface IExecutionContextTransferHandler
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string Identifier { get; }

        /// <summary>
        /// Tries to get the data associated with the current context.
        /// </summary>
        /// <param name="data">The data.</param>
        bool TryGet(out byte[] data);

        /// <summary>
        /// Sets data for the current context.
        /// </summary>
        /// <param name="data">The data.</param>
        void Set(byte[] data);

        /// <summary>
        /// Clears the execution context value.
        /// </summary>
        void Clear();
    }
}
