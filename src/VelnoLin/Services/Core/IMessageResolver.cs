namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Resolves an opaque client message into one that uses environmental context such as locale.
    /// This allows server-side logging, in which no such information is available, while allowing the client to present
    /// the message in a language and format most commonly understood by the user.
    /// </summary>
    public interface IMessageResolver
    {
        /// <summary>
        /// Takes an error descriptor and resolves it into a message that can be displayed to a user.
        /// </summary>
        string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor);
    }
}
