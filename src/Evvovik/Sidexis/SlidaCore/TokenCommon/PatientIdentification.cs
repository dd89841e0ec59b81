/*
 * Holds one patient's identifying fields, cleaning the text ones on assignment so later reads and
 * ToString see normalized values.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    /// <summary>
    /// Names are filtered and trimmed on assignment, and the card id only loses trailing spaces;
    /// null stays null.
    /// </summary>
    public class PatientIdentification : IPatientIdentification
    {
        private string _lastName;
        private string _externalCardId;
        private string _firstName;

        public string LastName
        {
            get { return _lastName; }
            // If FilterInvalidChars returns null, the stored name becomes null even though a value
            // was given.
            set { _lastName = value != null ? value.FilterInvalidChars()?.Trim() : null; }
        }
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value != null ? value.FilterInvalidChars()?.Trim() : null; }
        }
        public string DateOfBirth { get; set; }
        public string ExternalCardId
        {
            get { return _externalCardId; }
            // Leading spaces are kept.
            set { _externalCardId = (value != null) ? value.TrimEnd() : null; }
        }

        public override string ToString()
        {
            // Null fields print as empty text between the quotes, and the last name appears under
            // the label Name.
            return string.Format("Name='{0}', FirstName='{1}', DateOfBirth='{2}', ExternalCardId='{3}'", LastName, FirstName, DateOfBirth, ExternalCardId);
        }
    }
}
