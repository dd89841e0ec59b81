/*
 * Adds the station name and the call date and time that S tokens carry. IsTokenUpToDate joins the
 * call date and time into one moment and compares its age with the local clock.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using System.Collections.Generic;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class StationRelevantExpiringToken : SlidaTokenBase, IExpiringToken, IStationRelevantToken
    {
        #region Constructors

        public StationRelevantExpiringToken(TokenType tokenType) : base(tokenType)
        {
        }

        public StationRelevantExpiringToken(TokenType tokenType, List<int> lessImportantFieldIndexes) : base(tokenType, lessImportantFieldIndexes)
        {
        }

        #endregion

        #region Properties

        public string DateOfCall { get; set; }

        public string TimeOfCall { get; set; }

        public string StationName { get; set; }

        #endregion

        /// <summary>
        /// Checks if the Token is less than two days old.
        /// </summary>
        public bool IsTokenUpToDate()
        {
            var tokenTime = SlidaBirthdateConverter.ConvertToDateTime(DateOfCall, TimeOfCall);
            var timeboundItemAge = System.DateTime.Now - tokenTime;

            // Days counts only whole days, so a token that is 47 hours old gives 1 and is current,
            // while one that is 48 hours old gives 2 and is not. A call time in the future gives a
            // negative or zero count and also passes.
            return timeboundItemAge.Days < 2;
        }
    }
}
