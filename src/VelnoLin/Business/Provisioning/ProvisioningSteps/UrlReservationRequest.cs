namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Advanced.NetworkManagement;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for creating a URL reservation.
    /// </summary>
    public class UrlReservationRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlReservationRequest"/> class.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        public UrlReservationRequest(string url, NetworkUserDescriptor user)
        {
            // Debug-only check; Assert repeats the URL and user rules for every build.
            Contract.Assert(string.IsNullOrWhiteSpace(url) == false, nameof(url) + " can't be empty.");
            Contract.Assert(user != null, nameof(user));

            this.Url = url;
            this.User = user;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a reservation URL.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Gets a network user.
        /// </summary>
        public NetworkUserDescriptor User { get; }

        #endregion
    }

    /// <summary>
    /// Provides extensions for <see cref="UrlReservationRequest"/> class.
    /// </summary>
    public static class UrlReservationRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether object is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this UrlReservationRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Url, () => request.Url);
            // Only the user reference is checked; the contents of the descriptor are not validated
            // here.
            Assertion.NotNull(request.User, () => request.User);
        }

        #endregion
    }
}
