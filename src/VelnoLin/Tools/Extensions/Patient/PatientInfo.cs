using System;

namespace VelnoLin.Tools.Extensions.Patient
{
    /// <summary>
    /// The identifying data of a patient (name, birth date, card ID) that the patient manager's find
    /// and create methods take as their lookup key.
    /// </summary>
    public class PatientInfo
    {
        public PatientInfo(string firstName, string lastName, DateTime? birthDate, string cardId, bool isCardIdExternal)
        {
            FirstName = firstName;
            LastName = lastName;
            BirthDate = birthDate;
            CardId = cardId;
            IsCardIdExternal = isCardIdExternal;
            ExternalCardId = isCardIdExternal ? cardId : null;
            InternalCardId = isCardIdExternal ? null : cardId;
        }

        /// <summary>
        /// The identity with the practice software's card id and the station's own card id apart (a SLIDA token, a
        /// patient record); the card id is the external one where there is one.
        /// </summary>
        public PatientInfo(string firstName, string lastName, DateTime? birthDate, string externalCardId, string internalCardId)
            : this(firstName, lastName, birthDate, string.IsNullOrEmpty(externalCardId) ? internalCardId : externalCardId, !string.IsNullOrEmpty(externalCardId))
        {
            ExternalCardId = externalCardId;
            InternalCardId = internalCardId;
        }

        public string FirstName { get; }

        public string LastName { get; }

        public DateTime? BirthDate { get; }

        public string CardId { get; }

        public bool IsCardIdExternal { get; }

        public string ExternalCardId { get; }

        public string InternalCardId { get; }
    }
}
