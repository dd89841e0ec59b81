/*
 * MToken holds the fields of an "M" record and exposes them to its base class through a fixed,
 * ordered list of mapper entries that it assigns to the inherited tokenPropertyMap in its only
 * constructor. Each entry bundles three delegates for one field: one builds a name with
 * SlidaExpression.GetName, one writes a string value and one reads it back. Values flow in through
 * the setter delegates and out through the getter delegates. The four identification entries read
 * and write through the inherited IdData rather than through properties declared here.
 * PersonInCharge is the one field whose text is changed on the way in.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Record for an "M" token: patient identification, image type, date and time, person in
    /// charge, image file name, sender and receiver addresses, and image number. It is read and
    /// written through the map below.
    /// </summary>
    public class MToken : SlidaTokenBase, IMToken
    {
        #region Private fields

        /// <summary>
        /// Backing store for PersonInCharge; it is written only by that property's setter, so it
        /// always holds either null or text that has already passed through FilterInvalidChars.
        /// </summary>
        private string _personInCharge;

        #endregion

        #region Static fields

        /// <summary>
        /// Each read creates a new TokenType.
        /// </summary>
        public static TokenType MTokenType => new TokenType("M");

        /// <summary>
        /// The position of each entry is the field's position in the record, and it differs from
        /// the declaration order of the properties below: ImageNumber is the last entry here, while
        /// in IToken it comes right after the identification fields. Every delegate casts its
        /// argument to MToken, so the list only works with MToken instances or subclasses, and any
        /// other token type would fail the cast at run time. Unlike IToken, MToken has no
        /// constructor that takes a different map, so every instance uses this one list.
        /// </summary>
        private static readonly List<TokenMapperEntry> _mTokenPropertyMap = new List<TokenMapperEntry>
                                                                            {
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).IdData.LastName),
                                                                                                     (t, v) => ((MToken) t).IdData.LastName = v,
                                                                                                     t => ((MToken) t).IdData.LastName),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).IdData.FirstName),
                                                                                                     (t, v) => ((MToken) t).IdData.FirstName = v,
                                                                                                     t => ((MToken) t).IdData.FirstName),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).IdData.DateOfBirth),
                                                                                                     (t, v) => ((MToken) t).IdData.DateOfBirth = v,
                                                                                                     t => ((MToken) t).IdData.DateOfBirth),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).IdData.ExternalCardId),
                                                                                                     (t, v) => ((MToken) t).IdData.ExternalCardId = v,
                                                                                                     t => ((MToken) t).IdData.ExternalCardId),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).ImageType),
                                                                                                     (t, v) => ((MToken) t).ImageType = v,
                                                                                                     t => ((MToken) t).ImageType),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).DateOfImage),
                                                                                                     (t, v) => ((MToken) t).DateOfImage = v,
                                                                                                     t => ((MToken) t).DateOfImage),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).TimeOfImage),
                                                                                                     (t, v) => ((MToken) t).TimeOfImage = v,
                                                                                                     t => ((MToken) t).TimeOfImage),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).PersonInCharge),
                                                                                                     (t, v) => ((MToken) t).PersonInCharge = v,
                                                                                                     t => ((MToken) t).PersonInCharge),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).ImageFileName),
                                                                                                     (t, v) => ((MToken) t).ImageFileName = v,
                                                                                                     t => ((MToken) t).ImageFileName),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).AddressOfSender),
                                                                                                     (t, v) => ((MToken) t).AddressOfSender = v,
                                                                                                     t => ((MToken) t).AddressOfSender),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).AddressOfReceiver),
                                                                                                       (t, v) => ((MToken) t).AddressOfReceiver = v,
                                                                                                     t => ((MToken) t).AddressOfReceiver),
                                                                                new TokenMapperEntry(t => SlidaExpression.GetName(() => ((MToken) t).ImageNumber),
                                                                                                     (t, v) => ((MToken) t).ImageNumber = v,
                                                                                                     t => ((MToken) t).ImageNumber),
                                                                            };

        #endregion

        /// <summary>
        /// No list of less important field indexes is passed, so whatever default the base applies
        /// is used.
        /// </summary>
        public MToken() : base(MTokenType)
        {
            // The map is shared by reference across all instances, so changes made through this
            // field affect every MToken.
            tokenPropertyMap = _mTokenPropertyMap;
        }

        #region IMToken Implementations

        /// <summary>
        /// ImageType and the two fields after it are plain auto-properties with no checks. A date
        /// or time in any format, an empty string or null is stored and returned exactly as given.
        /// </summary>
        public string ImageType { get; set; }
        /// <summary>
        /// The date is held as a string, so nothing here parses or checks it, and formatting is
        /// left to whatever fills or reads the field.
        /// </summary>
        public string DateOfImage { get; set; }
        /// <summary>
        /// Time has the same plain string handling as the date, so the two values can disagree in
        /// format without any error.
        /// </summary>
        public string TimeOfImage { get; set; }

        /// <summary>
        /// PersonInCharge is the only field filtered with FilterInvalidChars on assignment. Null
        /// stays null, and all other fields are stored exactly as given.
        /// </summary>
        public string PersonInCharge
        {
            // Returns the already filtered value, so reading this property never runs the filter
            // again.
            get => _personInCharge;
            // The null-conditional operator skips FilterInvalidChars when value is null and stores
            // null directly. Any other string, including an empty one, goes through the filter
            // before it is stored.
            set => _personInCharge = value?.FilterInvalidChars();
        }

        /// <summary>
        /// The file name is stored unfiltered, so any characters the caller supplies, including
        /// ones FilterInvalidChars would remove from PersonInCharge, are kept.
        /// </summary>
        public string ImageFileName { get; set; }
        /// <summary>
        /// ImageNumber is declared beside ImageFileName, but its record position comes from its map
        /// entry, which is the last one. Moving this declaration has no effect on field order,
        /// while moving the map entry does.
        /// </summary>
        public string ImageNumber { get; set; }

        #endregion
    }
}
