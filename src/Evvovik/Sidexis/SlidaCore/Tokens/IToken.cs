/*
 * Holds a token whose type is built from the string "I" and whose data is a set of string
 * properties, each reachable by name through a static table of entries. Each entry pairs a
 * name-producing lambda with a setter and a getter. The public constructor hands the base class
 * that table and a list of indexes. Derived types can pass their own table and indexes instead.
 * Three of the properties run incoming text through FilterInvalidChars before storing it; the
 * others keep whatever they are given.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Implements IIToken on top of SlidaTokenBase, so the identity values reached through IdData
    /// and the sender and receiver addresses come from the base, while this class adds the image
    /// and text properties below.
    /// </summary>
    public class IToken : SlidaTokenBase, IIToken
    {
        #region Private fields

        /// <summary>
        /// The next three fields back the filtered properties, so they only ever hold null or a
        /// value already passed through FilterInvalidChars.
        /// </summary>
        private string _personInCharge;
        private string _reason;
        private string _diagnosis;

        #endregion

        #region Static fields

        /// <summary>
        /// This is expression-bodied, so every read builds a new TokenType from "I" rather than
        /// returning one shared instance; both constructors call it once when passing the type to
        /// the base.
        /// </summary>
        public static TokenType ITokenType => new TokenType("I");

        /// <summary>
        /// There are sixteen entries, and each one casts its token argument to IToken, so using
        /// this table with a token of another type throws InvalidCastException. Names come from
        /// SlidaExpression.GetName over a property lambda, so renaming a property changes the name
        /// an entry reports. Values flow through the real properties, which means Reason and the
        /// other filtered properties are filtered here too. The list is static and readonly, but
        /// only the reference is fixed; its contents can still change.
        /// </summary>
        private static readonly List<TokenMapperEntry> _iTokenPropertyMap = new List<TokenMapperEntry>
                                                                            {
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken) t).IdData.LastName),
                                                                                                     (t, v) => ((IToken) t).IdData.LastName = v,
                                                                                                     t => ((IToken) t).IdData.LastName),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken) t).IdData.FirstName),
                                                                                                     (t, v) => ((IToken) t).IdData.FirstName = v,
                                                                                                     t => ((IToken) t).IdData.FirstName),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken) t).IdData.DateOfBirth),
                                                                                                     (t, v) => ((IToken) t).IdData.DateOfBirth = v,
                                                                                                     t => ((IToken) t).IdData.DateOfBirth),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken) t).IdData.ExternalCardId),
                                                                                                     (t, v) => ((IToken) t).IdData.ExternalCardId = v,
                                                                                                     t => ((IToken) t).IdData.ExternalCardId),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).ImageNumber),
                                                                                                     (t, v) => ((IToken)t).ImageNumber = v,
                                                                                                     t => ((IToken)t).ImageNumber),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).ImageType),
                                                                                                     (t, v) => ((IToken)t).ImageType = v,
                                                                                                     t => ((IToken)t).ImageType),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).DateOfImage),
                                                                                                     (t, v) => ((IToken)t).DateOfImage = v,
                                                                                                     t => ((IToken)t).DateOfImage),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).TimeOfImage),
                                                                                                     (t, v) => ((IToken)t).TimeOfImage = v,
                                                                                                     t => ((IToken)t).TimeOfImage),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).PersonInCharge),
                                                                                                     (t, v) => ((IToken)t).PersonInCharge = v,
                                                                                                     t => ((IToken)t).PersonInCharge),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).Reason),
                                                                                                     (t, v) => ((IToken)t).Reason = v,
                                                                                                     t => ((IToken)t).Reason),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).Diagnosis),
                                                                                                     (t, v) => ((IToken)t).Diagnosis = v,
                                                                                                     t => ((IToken)t).Diagnosis),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).RadiationDuration),
                                                                                                     (t, v) => ((IToken)t).RadiationDuration = v,
                                                                                                     t => ((IToken)t).RadiationDuration),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).TubeVoltage),
                                                                                                     (t, v) => ((IToken)t).TubeVoltage = v,
                                                                                                     t => ((IToken)t).TubeVoltage),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).TubeCurrent),
                                                                                                     (t, v) => ((IToken)t).TubeCurrent = v,
                                                                                                     t => ((IToken)t).TubeCurrent),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).AddressOfSender),
                                                                                                     (t, v) => ((IToken)t).AddressOfSender = v,
                                                                                                     t => ((IToken)t).AddressOfSender),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((IToken)t).AddressOfReceiver),
                                                                                                     (t, v) => ((IToken)t).AddressOfReceiver = v,
                                                                                                     t => ((IToken)t).AddressOfReceiver)
                                                                            };

        #endregion

        /// <summary>
        /// The list passed here is handed to the base unchanged. Counted from zero, positions 9 and
        /// 10 of the table above hold Reason and Diagnosis.
        /// </summary>
        public IToken()
            : base(ITokenType, new List<int>{10, 9})
        {
            // The instance gets the same static list object, not a copy, so every token made this
            // way shares one table.
            tokenPropertyMap = _iTokenPropertyMap;
        }

        /// <summary>
        /// Lets a subclass keep the "I" token type while supplying its own table and index list.
        /// The caller is responsible for keeping those indexes consistent with its table.
        /// </summary>
        protected IToken(List<TokenMapperEntry> tokenMapperEntries, List<int> lessImportantFieldIndexes)
            : base(ITokenType, lessImportantFieldIndexes)
        {
            // Stores the caller's list reference directly, so later changes the caller makes to
            // that list are seen by this token.
            tokenPropertyMap = tokenMapperEntries;
        }

        #region IIToken Implementations

        /// <summary>
        /// The image properties and the three after RadiationDuration are plain auto-properties, so
        /// null, empty or unfiltered text is stored exactly as given.
        /// </summary>
        public string ImageNumber { get; set; }
        public string ImageType { get; set; }
        public string DateOfImage { get; set; }
        public string TimeOfImage { get; set; }

        /// <summary>
        /// A caller can read back a value that differs from what it set, because the setter stores
        /// the filtered result.
        /// </summary>
        public string PersonInCharge
        {
            get => _personInCharge;
            // The null-conditional operator makes null pass through as null without calling
            // FilterInvalidChars; any other value is replaced by that method's result. Reason and
            // Diagnosis follow the same rule.
            set => _personInCharge = value?.FilterInvalidChars();
        }

        public string Reason
        {
            get => _reason;
            set => _reason = value?.FilterInvalidChars();
        }

        public string Diagnosis
        {
            get => _diagnosis;
            set => _diagnosis = value?.FilterInvalidChars();
        }

        /// <summary>
        /// These three hold strings with no parsing or range checks, so any text, including null,
        /// is accepted as is.
        /// </summary>
        public string RadiationDuration { get; set; }
        public string TubeVoltage { get; set; }
        public string TubeCurrent { get; set; }

        #endregion
    }
}
