/*
 * Represents the X token: a station-relevant, expiring token carrying patient identity, order,
 * imaging and call details. A static mapper list pairs each field's name with a setter and a
 * getter. The constructor assigns that list to the inherited tokenPropertyMap field, so code
 * working through the base can read and write the fields by entry. The Reason setter filters its
 * input, so what is read back can differ from what was assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class XToken : StationRelevantExpiringToken, IXToken
    {
        /// <summary>
        /// Holds Reason after filtering; it is only written through the Reason setter.
        /// </summary>
        private string _reason; 

        #region Constructors

        public XToken()
            : base(XTokenType)
        {
            // Every XToken references the same static list rather than a copy, so changing the
            // list changes the mapping for all instances.
            tokenPropertyMap = _xTokenPropertyMap;
        }
       

        #endregion

        #region Static data

        /// <summary>
        /// Each entry supplies a name function, a setter taking a value and a getter. Every
        /// delegate casts the token to XToken, so using this list with another token type throws
        /// InvalidCastException. The IdData entries dereference IdData, so it must be non-null when
        /// they run.
        /// </summary>
        private static readonly List<TokenMapperEntry> _xTokenPropertyMap =
            new List<TokenMapperEntry>
                {
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).OrderNumber), (t, v) => ((XToken) t).OrderNumber = v,
                                         t => ((XToken) t).OrderNumber),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).IdData.LastName),
                                         (t, v) => ((XToken) t).IdData.LastName = v, t => ((XToken) t).IdData.LastName),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).IdData.FirstName),
                                         (t, v) => ((XToken) t).IdData.FirstName = v,
                                         t => ((XToken) t).IdData.FirstName),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).IdData.DateOfBirth),
                                         (t, v) => ((XToken) t).IdData.DateOfBirth = v,
                                         t => ((XToken) t).IdData.DateOfBirth),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).IdData.ExternalCardId),
                                         (t, v) => ((XToken) t).IdData.ExternalCardId = v,
                                         t => ((XToken) t).IdData.ExternalCardId),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).Sex), (t, v) => ((XToken) t).Sex = v,
                                         t => ((XToken) t).Sex),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).PregnancyStatement),
                                         (t, v) => ((XToken) t).PregnancyStatement = v,
                                         t => ((XToken) t).PregnancyStatement),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).ImageType), (t, v) => ((XToken) t).ImageType = v,
                                         t => ((XToken) t).ImageType),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).Reason), (t, v) => ((XToken) t).Reason = v,
                                         t => ((XToken) t).Reason),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).StationName), (t, v) => ((XToken) t).StationName = v,
                                         t => ((XToken) t).StationName),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).DateOfCall), (t, v) => ((XToken) t).DateOfCall = v,
                                         t => ((XToken) t).DateOfCall),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).TimeOfCall), (t, v) => ((XToken) t).TimeOfCall = v,
                                         t => ((XToken) t).TimeOfCall),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).AddressOfSender),
                                         (t, v) => ((XToken) t).AddressOfSender = v,
                                         t => ((XToken) t).AddressOfSender),
                    new TokenMapperEntry(t => SlidaExpression.GetName(() => ((XToken) t).AddressOfReceiver),
                                         (t, v) => ((XToken) t).AddressOfReceiver = v,
                                         t => ((XToken) t).AddressOfReceiver)
                };

        #endregion

        #region Public properties

        /// <summary>
        /// Not present in the mapper list, so it isn't read or written through the mapping entries.
        /// </summary>
        public bool IsAutoAccept { get; set; }

        public string Sex { get; set; }

        public string PregnancyStatement { get; set; }

        public string ImageType { get; set; }

        public string Reason
        {
            get { return _reason; }
            // Null is stored as null without calling FilterInvalidChars. Any other value is stored
            // only after filtering.
            set { _reason = value != null ? value.FilterInvalidChars() : null; }
        }

        public string OrderNumber { get; set; }

        #endregion

        #region IXToken Members

        /// <summary>
        /// Returns a new TokenType on each access, so the factory's lookup compares it with Equals
        /// rather than by reference.
        /// </summary>
        public static TokenType XTokenType
        {
            get { return new TokenType("X"); }
        }

        #endregion
    }
}
