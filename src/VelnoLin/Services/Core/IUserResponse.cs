namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Represents metadata for a user response.
    /// </summary>
    public interface IUserResponse
    {
        /// <summary>
        /// The user message.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets the user's response.
        /// </summary>
        bool GetResult();
    }
}
