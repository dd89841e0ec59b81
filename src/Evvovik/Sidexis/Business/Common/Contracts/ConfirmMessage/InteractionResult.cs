namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    /// <summary>
    /// Result of a confirmation dialog.
    /// </summary>
    public class InteractionResult
    {
        public InteractionResult(bool saveRequest, string title)
        {
            SaveRequest = saveRequest;
            Title = title;
        }

        /// <summary>
        /// Gets a value indicating whether [save request].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [save request]; otherwise, <c>false</c>.
        /// </value>
        public bool SaveRequest { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [cancel request].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [cancel request]; otherwise, <c>false</c>.
        /// </value>
        public bool CancelRequest { get; private set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; private set; }
    }
}
