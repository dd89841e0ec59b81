namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    using VelnoLin.Tools.Extensions.Patient;

    internal static class ChangeValidation
    {
        /// <summary>
        /// Returns false when the change to name and birth date should not be applied to the
        /// existing patient. Checks run in order and the first matching rule decides.
        /// </summary>
        public static bool CombinationOfChangesIsAllowed(PatientInfo oldPatient, PatientInfo newPatient, bool isUToken)
        {
            // QA requested cust1 lastname + birthdate + externalcardId --> delete cust1 and create cust2.
            if (!isUToken)
            {
                // For non-U tokens, a message whose external card id matches the stored internal
                // card id may not change birth date or last name.
                if (!string.IsNullOrWhiteSpace(newPatient.ExternalCardId) 
                    && !string.IsNullOrWhiteSpace(oldPatient.InternalCardId) 
                    && newPatient.ExternalCardId == oldPatient.InternalCardId)
                {
                    if (!oldPatient.BirthDate.Equals(newPatient.BirthDate) || !oldPatient.LastName.Equals(newPatient.LastName))
                    {
                        return false;
                    }
                }
            }

            // Exception for U Tokens > e.g. modify patient via hand held device
            if (isUToken && !string.IsNullOrWhiteSpace(newPatient.ExternalCardId) && !string.IsNullOrWhiteSpace(oldPatient.InternalCardId) && newPatient.ExternalCardId.Equals(oldPatient.InternalCardId))
            {
                // For U tokens a card id match allows any combination of changes.
                return true;
            }

            // Exception for U Tokens > e.g. change first names of two twins
            if (isUToken && !string.IsNullOrWhiteSpace(newPatient.ExternalCardId))
            {
                // Same birth date and last name but a new first name is allowed for U tokens
                // carrying a card id.
                if (oldPatient.BirthDate.Equals(newPatient.BirthDate)
                    && oldPatient.LastName.Equals(newPatient.LastName)
                    && !oldPatient.FirstName.Equals(newPatient.FirstName))
                {
                    return true;
                }
            }

            // Counts how many of birth date, last name and first name differ, from 0 to 3.
            var differenceBetweenPatients = 0;
            if (!oldPatient.BirthDate.Equals(newPatient.BirthDate))
            {
                differenceBetweenPatients++;
            }

            if (!oldPatient.LastName.Equals(newPatient.LastName))
            {
                differenceBetweenPatients++;
            }

            if (!oldPatient.FirstName.Equals(newPatient.FirstName))
            {
                differenceBetweenPatients++;
            }

            // Two or more differences including the birth date are allowed only when the old
            // internal and new external card ids are both present; this applies to U tokens too.
            if (differenceBetweenPatients >= 2)
            {
                // no exception for U Tokens > can happen for example due to error in problem kiosk
                // Exception: Changes in two of the following fields are allowed: First Name, Last Name, BirthDate
                if (!oldPatient.BirthDate.Equals(newPatient.BirthDate)
                    && !string.IsNullOrEmpty(oldPatient.InternalCardId)
                    && !string.IsNullOrEmpty(newPatient.ExternalCardId))
                {
                    return true;
                }
            }

            // Otherwise two or more differences including the birth date are refused, while
            // changing both names with the same birth date falls through.
            if (differenceBetweenPatients >= 2)
            {
                if (!oldPatient.BirthDate.Equals(newPatient.BirthDate))
                {
                    return false;
                }
            }

            // Exception for U Tokens > e.g. change only last name of two twins
            if (isUToken && differenceBetweenPatients >= 1 && !string.IsNullOrWhiteSpace(newPatient.ExternalCardId) && !string.IsNullOrWhiteSpace(oldPatient.ExternalCardId) && !newPatient.ExternalCardId.Equals(oldPatient.ExternalCardId))
            {
                return false;
            }
            return true;
        }
    }
}
