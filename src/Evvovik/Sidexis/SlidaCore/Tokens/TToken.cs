/*
 * Models the T token as a set of string fields, some held directly and some reached through
 * IdData, and pairs each field with a name, a getter and a setter in one static table so its
 * fields can be got and set by name. The public constructor hands that shared table and two field
 * indexes to SlidaTokenBase. The protected constructor lets a derived token supply its own table
 * and indexes while keeping the type T. PersonInCharge, Reason and Diagnosis filter their values
 * on assignment, so writes made through the table's setters are filtered too.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Data.Dto;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class TToken : SlidaTokenBase, ITToken
    {
        /// <summary>
        /// Built once and shared by every TToken made with the public constructor, so any change to
        /// this list shows up in all of them. Each entry's name comes from SlidaExpression.GetName
        /// applied to a property expression rather than from a literal. The getters and setters
        /// cast their argument to TToken, so using them on any other token type throws
        /// InvalidCastException. The LastName, FirstName, DateOfBirth and ExternalCardId entries go
        /// through IdData, so IdData must be set before they run.
        /// </summary>
        private static readonly List<TokenMapperEntry> _tTokenPropertyMap = new List<TokenMapperEntry>
        {
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).OrderNumber),
                setPropertyValueFunction: (t, v) => ((TToken) t).OrderNumber = v,
                getPropertyValueFunction: (t) => ((TToken)t).OrderNumber),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).IdData.LastName),
                setPropertyValueFunction: (t, v) => ((TToken) t).IdData.LastName = v,
                getPropertyValueFunction: (t) => ((TToken)t).IdData.LastName),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).IdData.FirstName),
                setPropertyValueFunction: (t, v) => ((TToken) t).IdData.FirstName = v,
                getPropertyValueFunction: (t) => ((TToken)t).IdData.FirstName),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).IdData.DateOfBirth),
                setPropertyValueFunction: (t, v) => ((TToken) t).IdData.DateOfBirth = v,
                getPropertyValueFunction: (t) => ((TToken)t).IdData.DateOfBirth),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).IdData.ExternalCardId),
                setPropertyValueFunction: (t, v) => ((TToken) t).IdData.ExternalCardId = v,
                getPropertyValueFunction: (t) => ((TToken)t).IdData.ExternalCardId),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).ImageNumber),
                setPropertyValueFunction: (t, v) => ((TToken) t).ImageNumber = v,
                getPropertyValueFunction: (t) => ((TToken)t).ImageNumber),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).Sex),
                setPropertyValueFunction: (t, v) => ((TToken) t).Sex = v,
                getPropertyValueFunction: (t) => ((TToken)t).Sex),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).PregnancyStatement),
                setPropertyValueFunction: (t, v) => ((TToken) t).PregnancyStatement = v,
                getPropertyValueFunction: (t) => ((TToken)t).PregnancyStatement),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).ImageType),
                setPropertyValueFunction: (t, v) => ((TToken) t).ImageType = v,
                getPropertyValueFunction: (t) => ((TToken)t).ImageType),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).DateOfImage),
                setPropertyValueFunction: (t, v) => ((TToken) t).DateOfImage = v,
                getPropertyValueFunction: (t) => ((TToken)t).DateOfImage),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).TimeOfImage),
                setPropertyValueFunction: (t, v) => ((TToken) t).TimeOfImage = v,
                getPropertyValueFunction: (t) => ((TToken)t).TimeOfImage),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).PersonInCharge),
                setPropertyValueFunction: (t, v) => ((TToken) t).PersonInCharge = v,
                getPropertyValueFunction: (t) => ((TToken)t).PersonInCharge),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).Reason),
                setPropertyValueFunction: (t, v) => ((TToken) t).Reason = v,
                getPropertyValueFunction: (t) => ((TToken)t).Reason),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).Diagnosis),
                setPropertyValueFunction: (t, v) => ((TToken) t).Diagnosis = v,
                getPropertyValueFunction: (t) => ((TToken)t).Diagnosis),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).RadiationDuration),
                setPropertyValueFunction: (t, v) => ((TToken) t).RadiationDuration = v,
                getPropertyValueFunction: (t) => ((TToken)t).RadiationDuration),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).TubeVoltage),
                setPropertyValueFunction: (t, v) => ((TToken) t).TubeVoltage = v,
                getPropertyValueFunction: (t) => ((TToken)t).TubeVoltage),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).TubeCurrent),
                setPropertyValueFunction: (t, v) => ((TToken) t).TubeCurrent = v,
                getPropertyValueFunction: (t) => ((TToken)t).TubeCurrent),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).AddressOfSender),
                setPropertyValueFunction: (t, v) => ((TToken) t).AddressOfSender = v,
                getPropertyValueFunction: (t) => ((TToken)t).AddressOfSender),
            new TokenMapperEntry(tokenProperty: t => SlidaExpression.GetName(() => ((TToken)t).AddressOfReceiver),
                setPropertyValueFunction: (t, v) => ((TToken) t).AddressOfReceiver = v,
                getPropertyValueFunction: (t) => ((TToken)t).AddressOfReceiver),
        };
        /// <summary>
        /// Backing fields for the three properties whose setters filter their input.
        /// </summary>
        private string _personInCharge;
        private string _reason;
        private string _diagnosis;
        /// <summary>
        /// Counting from zero, index 12 of _tTokenPropertyMap is the Reason entry and index 13 is
        /// the Diagnosis entry. Reordering the map would shift which entries these numbers point
        /// at.
        /// </summary>
        public TToken()
            : base(tokenType: TTokenType, lessImportantFieldIndexes: new List<int> { 13, 12 })
        {
            // Stores a reference to the shared static list, so instances do not get their own
            // copy.
            tokenPropertyMap = _tTokenPropertyMap;
        }
        /// <summary>
        /// Lets a subclass supply its own map and index list. The token type is still fixed to T,
        /// and the caller must make sure the indexes match the order of its map.
        /// </summary>
        protected TToken(List<TokenMapperEntry> tokenMapperEntries, List<int> lessImportantFieldIndexes)
            : base(tokenType: TTokenType, lessImportantFieldIndexes: lessImportantFieldIndexes)
        {
            tokenPropertyMap = tokenMapperEntries;
        }
        /// <summary>
        /// The plain auto-properties store whatever they are given; only the three properties
        /// backed by fields filter their values.
        /// </summary>
        public string OrderNumber { get; set; }

        public string ImageNumber { get; set; }

        public string Sex { get; set; }

        public string PregnancyStatement { get; set; }

        public string ImageType { get; set; }

        public string DateOfImage { get; set; }

        public string TimeOfImage { get; set; }

        public string PersonInCharge
        {
            get { return _personInCharge; }
            // A null value is kept as null; any other value is stored only after
            // FilterInvalidChars. Reading the property back may therefore return text that differs
            // from what was assigned.
            set { _personInCharge = value != null ? value.FilterInvalidChars() : null; }
        }

        public string Reason
        {
            get { return _reason; }
            // Same rule as PersonInCharge: null passes through unchanged, and every other value is
            // filtered first.
            set { _reason = value != null ? value.FilterInvalidChars() : null; }
        }

        public string Diagnosis
        {
            get { return _diagnosis; }
            // Same null-preserving filter as Reason and PersonInCharge.
            set { _diagnosis = value != null ? value.FilterInvalidChars() : null; }
        }

        public string RadiationDuration { get; set; }

        public string TubeVoltage { get; set; }

        public string TubeCurrent { get; set; }

        /// <summary>
        /// Builds a new TokenType from "T" on each read instead of caching one, so every read
        /// returns a separate object.
        /// </summary>
        public static TokenType TTokenType
        {
            get { return new TokenType(tokenType: "T"); }
        }

        /// <summary>
        /// Shows only the four IdData fields, not the image or exposure data. It reads IdData
        /// directly, so it needs IdData to be set.
        /// </summary>
        public override string ToString()
        {
            return
                $"T-Token, new patient lastname: {IdData.LastName}; new patient firstname: {IdData.FirstName}; new patient birthdate: {IdData.DateOfBirth}; new patient external card id: {IdData.ExternalCardId}";
        }
    }
}
