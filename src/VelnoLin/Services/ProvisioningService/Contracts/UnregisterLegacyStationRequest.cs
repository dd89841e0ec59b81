namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to unregister a legacy station.
    /// </summary>
    [DataContract]
    public class UnregisterLegacyStationRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="UnregisterLegacyStationRequest" /> class.
        /// </summary>
        /// <param name="isMasterStation">Indicates whether the station is master.</param>
        /// <param name="stationName">Indicates the station name.</param>
        public UnregisterLegacyStationRequest(bool isMasterStation, string stationName)
        {
            // The master flag is carried as given; Assert places no rule on it because a bool
            // always has a value.
            this.IsMasterStation = isMasterStation;
            // The station name is stored unchecked; Assert rejects null, empty or whitespace-only
            // names.
            this.StationName = stationName;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether a stationis master.
        /// </summary>
        [DataMember]
        public bool IsMasterStation { get; private set; }

        /// <summary>
        ///     Gets the station name.
        /// </summary>
        [DataMember]
        public string StationName { get; private set; }

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // Both fields are logged, so the message fully identifies the request.
            return string.Format("IsMasterStation: '{0}'. StationName: '{1}'.", this.IsMasterStation, this.StationName);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'UnregisterLegacyStationRequest'.
    /// </summary>
    public static class UnregisterLegacyStationRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this UnregisterLegacyStationRequest request)
        {
            // A null request fails before the station name is read.
            Assertion.NotNull(request, () => request);
            // The station name is the only member with a rule here.
            Assertion.NotNullOrWhiteSpace(request.StationName, "StationName must not be null or whitespace.");
        }
    }
}
