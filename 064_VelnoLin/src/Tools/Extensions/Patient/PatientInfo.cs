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
        }

        public string FirstName { get; }

        public string LastName { get; }

        public DateTime? BirthDate { get; }

        public string CardId { get; }

        public bool IsCardIdExternal { get; }
    }
}
