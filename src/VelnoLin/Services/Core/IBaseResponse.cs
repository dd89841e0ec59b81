using System.Collections.Generic;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Generic response contract without typed result. It largely behaves like an HTTP response.
    /// Used for passing complex method return values back to the caller, often to reduce coupling
    /// between a service implementation and whatever client interface the caller uses.
    /// </summary>
    public interface IBaseResponse
    {
        /// <summary>
        /// Gets or sets whether this response has completed successfully.
        /// </summary>
        bool Succeeded { get; set; }

        /// <summary>
        /// Contains hints for the client such as success and error messages.
        /// </summary>
        List<Hint> Hints { get; }

        /// <summary>
        /// Gets or sets an error to use in letting a client handle an error in a structured way.
        /// </summary>
        ErrorDescriptor ErrorDescriptor { get; set; }

        /// <summary>
        /// Whether or not this instance contains anything in its <see cref="ErrorDescriptor"/>.
        /// </summary>
        bool HasContext();

        /// <summary>
        /// Whether or not this instance contains any <see cref="Hints"/>.
        /// </summary>
        bool HasHints();

        /// <summary>
        /// Whether or not this instance contains any <see cref="HintCategory.Info"/> hints.
        /// </summary>
        bool HasInfoHints();

        /// <summary>
        /// Whether or not this instance contains any <see cref="HintCategory.Warning"/> hints.
        /// </summary>
        bool HasWarningHints();

        /// <summary>
        /// Whether or not this instance contains any <see cref="HintCategory.Error"/> hints.
        /// </summary>
        bool HasErrorHints();
    }
}
