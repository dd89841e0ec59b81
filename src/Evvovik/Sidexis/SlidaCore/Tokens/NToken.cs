/*
 * Holds the fields of an N token: patient identification data, a sex value, a dentist name and the
 * sender and receiver addresses. The constructor points the base class's property map at the
 * static list below. The base Populate then writes an incoming field by its position in that list,
 * and GetContentAsList reads the values back in the same order. Every map entry casts the token to
 * NToken, so the list only fits instances of this class.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using System.Collections.Generic;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class NToken : SlidaTokenBase, INToken
    {
        #region Constructors
        /// <summary>
        /// The map must be assigned before any Populate call, because the base method throws while
        /// it is null. The list is static, so every NToken shares it and a change to it affects all
        /// instances.
        /// </summary>
        public NToken() : base(NTokenType)
        {
            tokenPropertyMap = _nTokenPropertyMap;
        }

        #endregion Constructors

        #region Properties

        private string _permanentDentist;

        public string Sex { get; set; }

        public string PermanentDentist
        {
            get => _permanentDentist;
            set
            {
                // Null stays null without calling FilterInvalidChars. Any other value is stored
                // only after passing through it, and this includes values set through the map's
                // setter at index 5.
                this._permanentDentist = value == null ? null : value.FilterInvalidChars();
            }
        }

        #endregion

        /// <summary>
        /// Each read builds a new TokenType for the code N.
        /// </summary>
        public static TokenType NTokenType => new TokenType("N");

        /// <summary>
        /// Position in this list is the field index Populate uses: 0 sets LastName, 5 sets
        /// PermanentDentist and 7 sets AddressOfReceiver. The base class ignores index 8 or above,
        /// so reordering or inserting entries changes which field each incoming position fills.
        /// </summary>
        private static readonly List<TokenMapperEntry> _nTokenPropertyMap = new List<TokenMapperEntry>
        {
            //LastName
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).IdData.LastName),
                (t, v) => ((NToken)t).IdData.LastName = v,
                (t) => ((NToken)t).IdData.LastName
            ),
            //FirstName
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).IdData.FirstName),
                (t, v) => ((NToken)t).IdData.FirstName = v,
                (t) => ((NToken)t).IdData.FirstName
            ),
            //DateOfBirth
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).IdData.DateOfBirth),
                (t, v) => ((NToken)t).IdData.DateOfBirth = v,
                (t) => ((NToken)t).IdData.DateOfBirth
            ),
            //ExternalCardId
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).IdData.ExternalCardId),
                (t, v) => ((NToken)t).IdData.ExternalCardId = v,
                (t) => ((NToken)t).IdData.ExternalCardId
            ),
            //Sex
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).Sex),
                (t, v) => ((NToken)t).Sex = v,
                (t) => ((NToken)t).Sex
            ),
            //PermanentDentist
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).PermanentDentist),
                (t, v) => ((NToken)t).PermanentDentist = v,
                (t) => ((NToken)t).PermanentDentist
            ),
            //AddressOfSender
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).AddressOfSender),
                (t, v) => ((NToken)t).AddressOfSender = v,
                (t) => ((NToken)t).AddressOfSender
            ),
            //AddressOfReceiver
            new TokenMapperEntry(
                (t) => SlidaExpression.GetName(() => ((NToken)t).AddressOfReceiver),
                (t, v) => ((NToken)t).AddressOfReceiver = v,
                (t) => ((NToken)t).AddressOfReceiver
            )
        };

        /// <summary>
        /// Replaces the base text built from the map and shows only the four identification fields,
        /// so Sex, PermanentDentist and the addresses never appear.
        /// </summary>
        public override string ToString()
        {
            return $"N-Token, new patient lastname: {IdData.LastName}; new patient firstname: {IdData.FirstName}; new patient birthdate: {IdData.DateOfBirth}; new patient external card id: {IdData.ExternalCardId}";
        }
    }
}
