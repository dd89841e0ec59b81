/*
 * Read-only patient record built inside the assembly, covering identity, name, sex, dates,
 * insurance and card numbers, and birthplace.
 */
using System;

namespace Evvovik.Api.Planning.V3.Runtime.QueryService
{
    public sealed class PatientInfo
    {
        internal PatientInfo(
            Guid guid,
            string lastName, string firstName,
            Sex sex, DateTime? birthDate,
            DateTime entryDate,
            string insuranceNumber, string cardId,
            string birthplace, DateTime? latestMediaDate)
        {
            // No argument is validated, so strings may be null and are stored as given.
            Guid = guid;
            LastName = lastName;
            FirstName = firstName;
            Sex = sex;
            BirthDate = birthDate;
            EntryDate = entryDate;
            InsuranceNumber = insuranceNumber;
            CardId = cardId;
            Birthplace = birthplace;
            LatestMediaDate = latestMediaDate;
        }

        public Guid Guid { get; private set; }

        public string LastName { get; private set; }

        public string FirstName { get; private set; }

        public Sex Sex { get; private set; }

        /// <summary>
        /// Birth date and latest media date are nullable and may be absent, while entry date, a
        /// plain DateTime, always holds a value.
        /// </summary>
        public DateTime? BirthDate { get; private set; }

        public DateTime EntryDate { get; private set; }

        public string InsuranceNumber { get; private set; }

        public string CardId { get; private set; }

        public string Birthplace { get; private set; }

        public DateTime? LatestMediaDate { get; private set; }
    }
}
