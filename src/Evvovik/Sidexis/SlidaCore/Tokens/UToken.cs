/*
 * Models a U-token, which carries two patient identities: the old patient in the inherited IdData
 * and the new patient in this class's own properties. The constructor passes the "U" type to the
 * base and installs one static property map that all instances share. Each map entry pairs a name
 * built by SlidaExpression.GetName from a property expression with a setter lambda and a getter
 * lambda, so code that holds the map can read and write fields by name. The setters for the name,
 * dentist and card id fields clean the value before storing it. ToString reports both identities
 * for logging.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Class for the information contained in the QR code (u-token).
    /// </summary>
    public class UToken : SlidaTokenBase, IUToken
    {
        /// <summary>
        /// Backing fields store values after their setters have cleaned them, so getters never
        /// clean again.
        /// </summary>
        private string _externalCardId;
        private string _lastName;
        private string _firstName;
        private string _permanentDentist;

        /// <summary>
        /// Default constructor for the token.
        /// </summary>
        public UToken() : base(UTokenType)
        {
            // Every instance points at the same static list, so changing an entry affects all
            // U-tokens. Its lambdas cast to UToken and would throw on any other token type.
            tokenPropertyMap = _uTokenPropertyMap;
        }

        /// <summary>
        /// Lastname of the new patient.
        /// </summary>
        public string LastName
        {
            // Returns the stored, already-filtered value.
            get { return _lastName; }
            // The null-conditional keeps null as null instead of calling FilterInvalidChars on it.
            // Map setters go through this property too, so values set by name are filtered the
            // same way.
            set { _lastName = value?.FilterInvalidChars(); }
        }

        /// <summary>
        /// Firstname of the new patient.
        /// </summary>
        public string FirstName
        {
            // Returns the stored, already-filtered value.
            get { return _firstName; }
            // Same rule as LastName: null stays null, and any other value passes through
            // FilterInvalidChars before it is stored.
            set { _firstName = value?.FilterInvalidChars(); }
        }

        /// <summary>
        /// Date of birth of the new patient.
        /// </summary>
        public string DateOfBirth { get; set; }

        /// <summary>
        /// ExternalCardId of the new patient.
        /// </summary>
        public string ExternalCardId
        {
            // Returns the stored card id without the trailing whitespace that the setter removed.
            get { return _externalCardId; }
            // TrimEnd removes only trailing whitespace, so "A12  " is stored as "A12", while "
            // A12" keeps its leading space. Null stays null.
            set { _externalCardId = value?.TrimEnd(); }
        }

        /// <summary>
        /// Sex of the plain text patient.
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// Informs the dental practice of the insured person.
        /// </summary>
        public string PermanentDentist
        {
            // Returns the stored, already-filtered value.
            get { return _permanentDentist; }
            // Filtered like the name fields, and null is kept as null.
            set { _permanentDentist = value?.FilterInvalidChars(); }
        }

        /// <summary>
        /// Property mapping for the u-token properties;
        /// Represents the property infos as (SlidaExpression/Setter/Getter).
        /// </summary>
        private static readonly List<TokenMapperEntry> _uTokenPropertyMap =
            new List<TokenMapperEntry>()
            {
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).IdData.LastName),
                    (_, v) => ((UToken)_).IdData.LastName = v,
                    _ => ((UToken)_).IdData.LastName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).IdData.FirstName),
                    (_, v) => ((UToken)_).IdData.FirstName = v,
                    _ => ((UToken)_).IdData.FirstName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).IdData.DateOfBirth),
                    (_, v) => ((UToken)_).IdData.DateOfBirth = v,
                    _ => ((UToken)_).IdData.DateOfBirth),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).IdData.ExternalCardId),
                    (_, v) => ((UToken)_).IdData.ExternalCardId = v,
                    _ => ((UToken)_).IdData.ExternalCardId),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).LastName),
                    (_, v) => ((UToken)_).LastName = v,
                    _ => ((UToken)_).LastName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).FirstName),
                    (_, v) => ((UToken)_).FirstName = v,
                    _ => ((UToken)_).FirstName),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).DateOfBirth),
                    (_, v) => ((UToken)_).DateOfBirth = v,
                    _ => ((UToken)_).DateOfBirth),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).ExternalCardId),
                    (_, v) => ((UToken)_).ExternalCardId = v,
                    _ => ((UToken)_).ExternalCardId),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).Sex),
                    (_, v) => ((UToken)_).Sex = v,
                    _ => ((UToken)_).Sex),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).PermanentDentist),
                    (_, v) => ((UToken)_).PermanentDentist = v,
                    _ => ((UToken)_).PermanentDentist),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).AddressOfSender),
                    (_, v) => ((UToken)_).AddressOfSender = v,
                    _ => ((UToken)_).AddressOfSender),
                new TokenMapperEntry(
                    _ => SlidaExpression.GetName(() => ((UToken)_).AddressOfReceiver),
                    (_, v) => ((UToken)_).AddressOfReceiver = v,
                    _ => ((UToken)_).AddressOfReceiver),
            };

        /// <summary>
        /// Gets the type of the token.
        /// </summary>
        public static TokenType UTokenType => new TokenType("U");

        /// <summary>
        /// Overridden ToString method.
        /// </summary>
        public override string ToString()
        {
            // Lists the old identity from IdData first and then the new one. Sex, PermanentDentist
            // and the sender and receiver addresses are left out of this output. A null value
            // shows up as empty text after its label.
            return $"U-Token, " +
                   $"old patient lastname: {IdData.LastName}; " +
                   $"old patient firstname: {IdData.FirstName}; " +
                   $"old patient birthdate: {IdData.DateOfBirth}; " +
                   $"old patient external card id: {IdData.ExternalCardId}; " +
                   $"new patient lastname: {LastName}; " +
                   $"new patient firstname: {FirstName}; " +
                   $"new patient birthdate: {DateOfBirth}; " +
                   $"new patient external card id: {ExternalCardId}";
        }
    }
}
