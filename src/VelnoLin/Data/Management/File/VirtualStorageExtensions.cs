using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Extensions for Generation of File Pathes
    /// </summary>
    public static class VirtualStorageExtensions
    {
        /// <summary>
        /// Gets the absolute file path to store dto media file
        /// </summary>
        /// <param name="dto">media base dto</param>
        /// <returns>file path</returns>
        public static string GetFilePath(this MediaBaseDto dto)
        {
            Assertion.NotNull(dto, () => dto);

            // An existing path is returned as it is, so files that are already stored keep their
            // location even if the key or the naming scheme changes.
            if (!string.IsNullOrEmpty(dto.FilePath))
                return dto.FilePath;

            // if file path is not already set we are here in a save operation
            Assertion.NotNull(dto.PatientKey, () => dto.PatientKey);
            // Both keys are checked only when a new path is built, because the path is made from
            // them.
            ArgumentAssert.InRangeOfAKey(dto.Key, "dto.Key");
            ArgumentAssert.InRangeOfAKey(dto.PatientKey.Value, "dto.PatientKey");

            var path = GetPatientPath(dto.PatientKey.Value);
            // Media files sit directly in the patient folder, while finding images get their own
            // "Findings" subfolder.
            var fileName = DtoExtensions.GetMediaFileName(dto);
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Gets the file path to store the patient image
        /// </summary>
        /// <param name="dto">patient dto</param>
        /// <returns>file path</returns>
        public static string GetPatientImageFilePath(this PatientDto dto)
        {
            Assertion.NotNull(dto, () => dto);

            if (!string.IsNullOrEmpty(dto.PicturePath))
                return dto.PicturePath;


            ArgumentAssert.InRangeOfAKey(dto.Key, "dto.Key");

            var path = GetPatientPath(dto.Key);
            var fileName = GetPatientImageFileName(dto);

            // The last name comes from patient data and may hold characters that are illegal in
            // file names. These are stripped; any other part of the name is kept.
            fileName = new string(fileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Gets the file path to store the finding image
        /// </summary>
        /// <param name="dto">finding dto</param>
        /// <returns>file path</returns>
        public static string GetFindingImageFilePath(this FindingDto dto)
        {
            Assertion.NotNull(dto, () => dto);

            if (!string.IsNullOrEmpty(dto.ImageFilePath))
                return dto.ImageFilePath;

            ArgumentAssert.InRangeOfAKey(dto.Key, "dto.Key");
            ArgumentAssert.InRangeOfAKey(dto.PatientId, "dto.PatientId");

            var path = Path.Combine(GetPatientPath(dto.PatientId), "Findings");
            var fileName = GetFindingImageFileName(dto);

            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Returns a relative patient file path
        /// </summary>
        /// <param name="dto">patient dto</param>
        /// <returns>relative patient file path</returns>
        public static string GetPatientPath(this PatientDto dto)
        {
            return GetPatientPath(dto.Key);
        }

        /// <summary>
        /// Returns a relative patient file path
        /// </summary>
        /// <param name="patientId">patient key</param>
        /// <returns>relative patient file path</returns>
        private static string GetPatientPath(int patientId)
        {
            // Patients are grouped a hundred to a folder, so key 12345 gives "P_0123\P_012345".
            // Keys of a million or more get longer names than the six-digit padding.
            var comission = patientId / 100;
            var builder = new StringBuilder();
            // The backslash is written literally rather than taken from Path.Combine, so this part
            // of the path always uses a Windows separator.
            builder.AppendFormat(@"P_{0}\", comission.ToString("D4"));
            builder.AppendFormat("P_{0}", patientId.ToString("D6"));
            return builder.ToString();
        }

        /// <summary>
        /// Returns the patient image file name
        /// </summary>
        /// <param name="dto">patient dto</param>
        /// <returns>patient image file name</returns>
        private static string GetPatientImageFileName(PatientDto dto)
        {
            var builder = new StringBuilder();
            // Nine-digit zero padding keeps the key prefix a fixed width, e.g. key 42 gives
            // "000000042_".
            builder.AppendFormat("{0}_", dto.Key.ToString("D9"));
            builder.AppendFormat("{0}", dto.LastName);
            return builder.ToString();
        }

        /// <summary>
        /// Returns the finding image file name
        /// </summary>
        /// <param name="dto">finding dto</param>
        /// <returns>finding image file name</returns>
        private static string GetFindingImageFileName(FindingDto dto)
        {
            var builder = new StringBuilder();
            // The fixed "Finding" suffix means the name depends only on the key, so each finding
            // has a single image path.
            builder.AppendFormat("{0}_", dto.Key.ToString("D9"));
            builder.AppendFormat("{0}", "Finding");
            return builder.ToString();
        }
    }
}
