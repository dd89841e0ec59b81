/*
 * Supplies the common state of every token: its type, a fresh patient identification object and
 * the two addresses. It also holds a per-class list of mapper entries that a derived constructor
 * must assign. Populate writes one string into the property the list holds at a given index.
 * GetContentAsList and ToString walk the same list in order to read every value back.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public abstract class SlidaTokenBase : ISlidaToken
    {
        #region Constructors

        /// <summary>
        /// Passes an empty list, so tokens built this way have no less-important field indexes.
        /// </summary>
        protected SlidaTokenBase(TokenType tokenType) : this(tokenType, new List<int>())
        {
        }

        protected SlidaTokenBase(TokenType tokenType, List<int> lessImportantFieldIndexes)
        {
            // Both arguments are checked before any state is set, so a failed construction leaves
            // no half-built token.
            if (tokenType == null)
            {
                throw new ArgumentNullException(nameof(tokenType));
            }
            if (lessImportantFieldIndexes == null)
            {
                throw new ArgumentNullException(nameof(lessImportantFieldIndexes));
            }

            TokenType = tokenType;
            // Each token gets its own identification object, so mapped setters on IdData never
            // touch another token.
            IdData = new PatientIdentification();
            LessImportantFieldIndexes = lessImportantFieldIndexes;
        }

        /// <summary>
        /// Stays null here until a derived constructor assigns its static list.
        /// </summary>
        protected List<TokenMapperEntry> tokenPropertyMap;
        #endregion Constructors

        #region Properties

        public string AddressOfSender
        {
            get;
            set;
        }
        public string AddressOfReceiver
        {
            get;
            set;
        }
        public TokenType TokenType { get; private set; }
        public IPatientIdentification IdData { get; private set; }
        public List<int> LessImportantFieldIndexes { get; private set; }

        #endregion Properties

        #region Methods

        public virtual void Populate(int index, string payload)
        {
            if (tokenPropertyMap == null)
            {
                throw new NullReferenceException(nameof(tokenPropertyMap));
            }

            // An index outside the map, such as -1 or one equal to Count, is dropped silently
            // instead of throwing, so extra incoming fields are ignored.
            if (index < 0 || index >= tokenPropertyMap.Count)
            {
                return;
            }

            var tokenPropertyEntry = tokenPropertyMap[index];
            tokenPropertyEntry.SetAction(this, payload);
        }

        public List<string> GetContentAsList()
        {
            // Values come back in map order, so element i matches the field Populate writes for
            // index i. A null map makes Select throw.
            return tokenPropertyMap.Select(x => x.GetFunc(this)).ToList();
        }

        public override string ToString()
        {
            var typeText = TokenType == null ? "Unknown" : TokenType.ToString();
            var typeTextWithLabel = $"{nameof(TokenType)}='{typeText}'.";

            if (tokenPropertyMap != null)
            {
                // Each entry becomes name='value' joined by semicolons, and a null value prints as
                // an empty pair of quotes.
                var tokenText = string.Join(";", tokenPropertyMap.Select(x => $"{x.GetPropertyNameFunc(this)}='{(x.GetFunc(this) ?? string.Empty)}'"));
                return $"{typeTextWithLabel} '{tokenText}'.";
            }
            else
            {
                return typeTextWithLabel;
            }
        }
        #endregion Methods
    }
}
