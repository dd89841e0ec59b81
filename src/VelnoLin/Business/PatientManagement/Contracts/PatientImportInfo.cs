/*
 * Plain patient data for import, with optional names, birthplace, birth date, attending doctor and
 * image bytes, and a bracketed text form for display.
 */
using System;
using JetBrains.Annotations;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public struct PatientImportInfo
    {
        public PatientImportInfo(string firstName, string lastName, DateTime? birthDate, Sex sex = Sex.Unknown)
            : this()
        {
            FirstName = firstName;
            LastName = lastName;
            // Birth dates before year 1880 are dropped: 1875-05-02 leaves BirthDate null, while
            // 1880-01-01 is kept.
            if (birthDate != null && birthDate.Value.Year >= 1880) BirthDate = birthDate;
            Sex = sex;
        }

        [CanBeNull]
        public string FirstName { get; set; }

        [CanBeNull]
        public string LastName { get; set; }

        public Sex Sex { get; set; }

        [CanBeNull]
        public string Birthplace { get; set; }

        [CanBeNull]
        public DateTime? BirthDate { get; set; }

        [CanBeNull]
        public UserImportInfo? AttendingDoctor { get; set; }

        [CanBeNull]
        public byte[] PatientImage { get; set; }

        public override string ToString()
        {
            // ReSharper disable once SpecifyACultureInStringConversionExplicitly
            var aux = (BirthDate == null) ? "?" : BirthDate.Value.ToShortDateString();
            // With no birth date the text shows a question mark, for example [[ Last, First *? ]];
            // dates use the current culture's short format.
            return "[[ " + LastName + ", " + FirstName + " *" + aux + " ]]";
        }
    }
}
