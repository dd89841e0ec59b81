namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to register a legacy station.
    /// </summary>
    [DataContract]
    public class RegisterLegacyStationRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="RegisterLegacyStationRequest" /> class.
        /// </summary>
        /// <param name="stationName">The station name.</param>
        /// <param name="dataPath">The data path.</param>
        /// <param name="masterDataPath">the master data path.</param>
        public RegisterLegacyStationRequest(string stationName, string dataPath, string masterDataPath)
        {
            // The values are stored unchecked; Assert enforces the rules.
            this.StationName = stationName;
            this.DataPath = dataPath;
            // The master data path is optional: Assert places no rule on it, so it may be null or
            // empty.
            this.MasterDataPath = masterDataPath;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the station name.
        /// </summary>
        [DataMember]
        public string StationName { get; private set; }

        /// <summary>
        ///     Gets the data path.
        /// </summary>
        [DataMember]
        public string DataPath { get; private set; }

        /// <summary>
        ///     Gets the master data path.
        /// </summary>
        [DataMember]
        public string MasterDataPath { get; private set; }

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // Plain concatenation is used, and a null field shows up as an empty pair of quotes in
            // the log rather than throwing.
            return "StationName: '" + this.StationName + "'. DataPath: '" + this.DataPath + "'. MasterDataPath: '" + this.MasterDataPath + "'.";
        }
    }

    /// <summary>
    ///     Defines extension methods on 'RegisterLegacyStationRequest'.
    /// </summary>
    public static class RegisterLegacyStationRequestExtensions
    {
        /// <summary>
        ///     Aserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this RegisterLegacyStationRequest request)
        {
            // A null request fails before any member is read.
            Assertion.NotNull(request, () => request);
            // The station name and data path must be neither null, empty nor whitespace only; the
            // master data path is not checked.
            Assertion.NotNullOrWhiteSpace(request.StationName, "StationName must not be null or whitespace.");
            Assertion.NotNullOrWhiteSpace(request.DataPath, "DataPath must not be null or whitespace.");
        }
    }
}
