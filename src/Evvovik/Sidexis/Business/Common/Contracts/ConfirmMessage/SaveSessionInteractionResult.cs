namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    /// <summary>
    /// Carries the title chosen when saving a session.
    /// </summary>
    public class SaveSessionInteractionResult
    {
        public SaveSessionInteractionResult(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; private set; }   
    }
}
