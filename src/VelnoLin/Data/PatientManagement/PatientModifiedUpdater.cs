using System;
using System.Linq;
using System.Reflection;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.PatientManagement
{
    public abstract class PatientModifiedUpdater
    {
        private static readonly PropertyInfo[] _patientCompactDtoPropertiesEntityModified;
        private static readonly PropertyInfo[] _patientCompactDtoPropertiesPatientModified;
        private static readonly PropertyInfo[] _patientDtoPropertiesEntityModified;
        private static readonly PropertyInfo[] _patientDtoPropertiesPatientModified;

        /// <summary>
        /// Sets the PatientModified and EntityModified dates in the new DTO when it differs from the existing one,
        /// or both when there is no existing one.
        /// </summary>
        /// <param name="existingPatient">The stored patient DTO, or null.</param>
        /// <param name="newPatient">The patient DTO to update.</param>
        public static void UpdatePatientModifiedIfNecessary(PatientDto existingPatient, PatientDto newPatient)
        {
            // A new record gets both stamps. They come from two separate UtcNow reads, so the two
            // values may differ by a few ticks.
            if (existingPatient == null)
            {
                newPatient.PatientModified = DateTime.UtcNow;
                newPatient.EntityModified = DateTime.UtcNow;
                return;
            }

            // This list includes EntityModified and PatientModified themselves, so a caller
            // sending a different EntityModified alone causes a restamp.
            if (_patientDtoPropertiesEntityModified.Any(property =>
                !Object.Equals(property.GetValue(existingPatient), property.GetValue(newPatient ))))
            {
                newPatient.EntityModified = DateTime.UtcNow;
            }

            if (_patientDtoPropertiesPatientModified.Any(property =>
                !Object.Equals(property.GetValue(existingPatient), property.GetValue(newPatient))))
            {
                newPatient.PatientModified = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Sets the PatientModified and EntityModified dates in the new DTO when it differs from the existing one,
        /// or both when there is no existing one.
        /// </summary>
        /// <param name="existingPatient">The stored patient DTO, or null.</param>
        /// <param name="newPatient">The patient DTO to update.</param>
        public static void UpdatePatientModifiedIfNecessary(PatientCompactDto existingPatient, PatientCompactDto newPatient)
        {
            if (existingPatient == null)
            {
                newPatient.PatientModified = DateTime.UtcNow;
                newPatient.EntityModified = DateTime.UtcNow;
                return;
            }

            // The same ordering rule as for PatientDto applies here.
            if (_patientCompactDtoPropertiesEntityModified.Any(property =>
                !Object.Equals(property.GetValue(existingPatient), property.GetValue(newPatient))))
            {
                newPatient.EntityModified = DateTime.UtcNow;
            }

            if (_patientCompactDtoPropertiesPatientModified.Any(property =>
                !Object.Equals(property.GetValue(existingPatient), property.GetValue(newPatient))))
            {
                newPatient.PatientModified = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Property lists are built once per type. Properties added to either DTO later are
        /// compared automatically, so any new public property counts as a change.
        /// </summary>
        static PatientModifiedUpdater()
        {
            string[] compactIgnore = new[] { nameof(PatientCompactDto.LatestMediaDate), nameof(PatientCompactDto.EntityModified) };
            string[] patientIgnore = new[] { nameof(PatientDto.LatestMediaDate), nameof(PatientDto.EntityModified) };

            _patientDtoPropertiesEntityModified = typeof(PatientDto).GetProperties(
                   BindingFlags.Instance | BindingFlags.Public).ToArray();
            // This keeps every property except LatestMediaDate and EntityModified, so an incoming
            // PatientModified that differs from the stored one still counts as a patient change.
            _patientDtoPropertiesPatientModified = _patientDtoPropertiesEntityModified.Where(p =>
                !patientIgnore.Contains(p.Name)).ToArray();
            _patientCompactDtoPropertiesEntityModified = typeof(PatientCompactDto).GetProperties(
                   BindingFlags.Instance | BindingFlags.Public).ToArray();
            _patientCompactDtoPropertiesPatientModified = _patientCompactDtoPropertiesEntityModified.Where(p =>
                !compactIgnore.Contains(p.Name)).ToArray();
        }
    }
}
