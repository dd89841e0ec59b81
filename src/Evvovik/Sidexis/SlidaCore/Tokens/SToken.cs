/*
 * Describes an S token: patient identification data plus the station name and the call date and
 * time it inherits from StationRelevantExpiringToken. Those inherited values let IsTokenUpToDate
 * judge the token's age. The constructor installs the static map below. The base Populate fills
 * fields by position in it, and GetContentAsList returns the values in that order. This class does
 * not override ToString, so the base version prints each mapped name and value.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Tokens;
using System.Collections.Generic;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class SToken : StationRelevantExpiringToken, ISToken
    {
        #region Constructors

        /// <summary>
        /// A Start-Token.
        /// </summary>
        public SToken()
            : base(STokenType)
        {
            // Without this assignment the base Populate throws; the static list is shared by every
            // SToken.
            tokenPropertyMap = _sTokenPropertyMap;
        }
        #endregion Constructors

        /// <summary>
        /// Builds a new TokenType for the code S on each access.
        /// </summary>
        public static TokenType STokenType => new TokenType("S");

        /// <summary>
        /// Position here is the field index for Populate: 0 to 3 fill the identification data, 4
        /// the station name, 5 and 6 the call date and time, and 7 and 8 the addresses, while index
        /// 9 or above is skipped. Date and time stay raw strings until IsTokenUpToDate converts
        /// them.
        /// </summary>
        private static readonly List<TokenMapperEntry> _sTokenPropertyMap = new List<TokenMapperEntry>
        {
            //LastName
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).IdData.LastName),
                (t, v) => ((SToken)t).IdData.LastName = v,
                (t) => ((SToken)t).IdData.LastName

            ),
            //FirstName
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).IdData.FirstName),
                (t, v) => ((SToken)t).IdData.FirstName = v,
                (t) => ((SToken)t).IdData.FirstName
            ),
            //DateOfBirth
            new TokenMapperEntry(

                (t) => SlidaExpression.GetName(() => ((SToken)t).IdData.DateOfBirth),
                (t, v) => ((SToken)t).IdData.DateOfBirth = v,
                (t) => ((SToken)t).IdData.DateOfBirth
            ),
            //ExternalCardId
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).IdData.ExternalCardId),
                (t, v) => ((SToken)t).IdData.ExternalCardId = v,
                (t) => ((SToken)t).IdData.ExternalCardId
            ),
            //StationName
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).StationName),
                (t, v) => ((SToken)t).StationName = v,
                (t) => ((SToken)t).StationName
            ),
            //DateOfCall
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).DateOfCall),
                (t, v) => ((SToken)t).DateOfCall = v,
                (t) => ((SToken)t).DateOfCall
            ),
            //TimeOfCall
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).TimeOfCall),
                (t, v) => ((SToken)t).TimeOfCall = v,
                (t) => ((SToken)t).TimeOfCall
            ),
            //AddressOfSender
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).AddressOfSender),
                (t, v) => ((SToken)t).AddressOfSender = v,
                (t) => ((SToken)t).AddressOfSender
            ),
            //AddressOfReceiver
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((SToken)t).AddressOfReceiver),
                (t, v) => ((SToken)t).AddressOfReceiver = v,
                (t) => ((SToken)t).AddressOfReceiver
            )
        };
    }
}
