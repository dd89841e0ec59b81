/*
 * Defines the A token, which adds an image number to an expiring, station-relevant token and maps
 * its fields by name. The constructor hands the type tag to the base and installs one static map
 * shared by every instance. Each map entry pairs a property name with a setter and a getter for
 * that property.
 */
namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    using System.Collections.Generic;

    using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
    using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
    using Evvovik.Galdedor.SlidaCore.Extensions;
    using Evvovik.Sidexis.SlidaCore.TokenCommon;

    public class AToken
        : StationRelevantExpiringToken,
        IAToken
    {
        #region construction

        public AToken()
            : base(ATokenType)
        {
            // Points the inherited tokenPropertyMap at the shared static list, so no per-instance
            // map is built.
            tokenPropertyMap = _aTokenPropertyMap;
        }

        #endregion

        #region properties

        /// <summary>
        /// This is the only property AToken declares itself; the other mapped fields are inherited.
        /// </summary>
        public string ImageNumber { get; set; }

        public static TokenType ATokenType
        {
            // A new TokenType instance is created on every access.
            get { return new TokenType("A"); }
        }

        #endregion

        #region private variables

        /// <summary>
        /// The list has ten entries, from IdData.LastName to ImageNumber, and each casts its
        /// argument to AToken, so the list only works on AToken instances. In each entry, the first
        /// delegate hands a property lambda to SlidaExpression.GetName, the second assigns a value
        /// to that property and the third reads it. A property missing from this list is not
        /// reachable through it.
        /// </summary>
        private static readonly List<TokenMapperEntry> _aTokenPropertyMap =
            new List<TokenMapperEntry>()
                {
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).IdData.LastName),
                        (t, v) => {((AToken)t).IdData.LastName = v;},
                        t => ((AToken)t).IdData.LastName),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).IdData.FirstName),
                        (t, v) => {((AToken)t).IdData.FirstName = v;},
                        t => ((AToken)t).IdData.FirstName),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).IdData.DateOfBirth),
                        (t, v) => {((AToken)t).IdData.DateOfBirth = v;},
                        t => ((AToken)t).IdData.DateOfBirth),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).IdData.ExternalCardId),
                        (t, v) => {((AToken)t).IdData.ExternalCardId = v;},
                        t => ((AToken)t).IdData.ExternalCardId),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).StationName),
                        (t, v) => {((AToken)t).StationName = v;},
                        t => ((AToken)t).StationName),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).DateOfCall),
                        (t, v) => {((AToken)t).DateOfCall = v;},
                        t => ((AToken)t).DateOfCall),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).TimeOfCall),
                        (t, v) => {((AToken)t).TimeOfCall = v;},
                        t => ((AToken)t).TimeOfCall),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).AddressOfSender),
                        (t, v) => {((AToken)t).AddressOfSender = v;},
                        t => ((AToken)t).AddressOfSender),
                    new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).AddressOfReceiver),
                        (t, v) => {((AToken)t).AddressOfReceiver = v;},
                        t => ((AToken)t).AddressOfReceiver),
                     new TokenMapperEntry(
                        t => SlidaExpression.GetName(() => ((AToken)t).ImageNumber),
                        (t, v) => {((AToken)t).ImageNumber = v;},
                        t => ((AToken)t).ImageNumber)
                };

        #endregion
    }
}
