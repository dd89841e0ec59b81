using System;
using System.IO;
using System.Linq;
using System.Text;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Data.Management;

/// <summary>
/// Contains functions to build nominal storage locations 
/// </summary>
public abstract class VirtualStorageLocationBuilder
{
    /// <summary>
    /// Builds (virtual) media file path.
    /// </summary>
    /// <param name="mediaBaseKey">The <see cref="Dto.MediaBase.MediaBaseDto"/> key.</param>
    /// <param name="mediaCategory">The media category.</param>
    /// <param name="patientKey">The patient key.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="mediaBaseKey"/> is not in the range of a valid key.
    /// <para>or</para>
    /// <paramref name="patientKey"/> is not in the range of a valid key.</exception>
    public static string BuildMediaBaseFilePath(int mediaBaseKey, MediaCategory mediaCategory, int patientKey)
    {
        // Both keys are validated before any path is built. The file name is not affected by the
        // key range, only by the {0:D9} padding.
        ArgumentAssert.InRangeOfAKey(mediaBaseKey, nameof(mediaBaseKey));
        ArgumentAssert.InRangeOfAKey(patientKey, nameof(patientKey));

        var patientPath = BuildPatientPath(patientKey);
        var mediaFilePath = BuildMediaBaseFileName(mediaBaseKey, mediaCategory);
        return Path.Combine(patientPath, mediaFilePath);
    }

    /// <summary>
    /// Builds the name of the media file.
    /// </summary>
    /// <param name="mediaBaseKey">The <see cref="Dto.MediaBase.MediaBaseDto"/> key.</param>
    /// <param name="mediaCategory">The media category.</param>
    public static string BuildMediaBaseFileName(int mediaBaseKey, MediaCategory mediaCategory)
    {
        var sb = new StringBuilder();
        // The key is zero-padded to nine digits, so key 42 with category Video gives
        // "000000042_Video". There is no extension, and a key longer than nine digits is written
        // in full.
        sb.AppendFormat("{0:D9}_", mediaBaseKey);
        // Enum.GetName returns null for a value that is not defined in MediaCategory, and
        // AppendFormat then writes an empty string, which leaves a trailing underscore.
        sb.AppendFormat("{0}", Enum.GetName(typeof(MediaCategory), mediaCategory));
        return sb.ToString();
    }

    /// <summary>
    /// Builds the snapshot file path by converting the media file extension to .snapshot.png
    /// </summary>
    /// <param name="mediaFilePath">The media file path.</param>
    public static string BuildMediaBaseSnapshotPath(string mediaFilePath)
    {
        // Path.GetExtension returns an empty string when the path has no extension, which is why
        // that case is handled by appending.
        var mediaFileExtension = Path.GetExtension(mediaFilePath);
        return string.IsNullOrWhiteSpace(mediaFileExtension) ? mediaFilePath + ".snapshot.png" : Path.ChangeExtension(mediaFilePath, ".snapshot.png");
    }

    /// <summary>
    /// Builds the patient image file path. No guidance on media file type.
    /// </summary>
    /// <param name="patientKey">The <see cref="Dto.Patient.PatientDto"/> key.</param>
    /// <param name="patientLastName">The <see cref="Dto.Patient.PatientDto"/> last name.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="patientKey"/> is not in the range of a valid key.</exception>
    public static string BuildPatientImageFilePath(int patientKey, string patientLastName)
    {
        ArgumentAssert.InRangeOfAKey(patientKey, nameof(patientKey));
        var patientPath = BuildPatientPath(patientKey);

        var patientImageFileName = BuildPatientImageFileName(patientKey, patientLastName);
        // Characters that are invalid in file names are removed after the name is built, so a last
        // name such as "O:Neil" ends up as "ONeil". An empty last name leaves "000000042_".
        patientImageFileName = new string(patientImageFileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        return Path.Combine(patientPath, patientImageFileName);
    }

    /// <summary>
    /// Builds the finding image file path. No guidance on media file type.
    /// </summary>
    /// <param name="findingKey">The <see cref="Dto.Finding.FindingDto"/> key.</param>
    /// <param name="patientKey">The patient key.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="findingKey"/> is not in the range of a valid key.
    /// <para>or</para>
    /// <paramref name="patientKey"/> is not in the range of a valid key.</exception>
    public static string BuildFindingImageFilePath(int findingKey, int patientKey)
    {
        ArgumentAssert.InRangeOfAKey(findingKey, nameof(findingKey));
        ArgumentAssert.InRangeOfAKey(patientKey, nameof(patientKey));

        var patientPath = BuildPatientPath(patientKey);
        // Finding images are kept in a "Findings" subfolder under the patient folder, so they are
        // separate from media files and the patient image.
        var findingImageFilePath = Path.Combine(patientPath, "Findings");

        var findingImageFileName = BuildFindingImageFileName(findingKey);

        return Path.Combine(findingImageFilePath, findingImageFileName);
    }

    /// <summary>
    /// Builds patient path for patient media folders.
    /// </summary>
    internal static string BuildPatientPath(int patientKey)
    {
        // Integer division groups 100 consecutive patient keys into one top folder. For example,
        // key 12345 gives top folder P_0123 and subfolder P_012345.
        var intOfPatientFromRootFolder = patientKey / 100;

        // 1st directory partition: P_XXXX
        // 2nd directory partition: P_XXXXXX
        var sb = new StringBuilder();
        // The backslash is hard-coded rather than taken from Path.Combine, so the separator is the
        // same whatever the platform.
        sb.AppendFormat(@"P_{0:D4}\", intOfPatientFromRootFolder);
        // Padding is a minimum width. Keys of seven digits or more give longer folder names, and
        // the top folder grows past four digits once the key reaches 1,000,000.
        sb.AppendFormat(@"P_{0:D6}", patientKey);

        return sb.ToString();
    }

    /// <summary>
    /// Builds the patient image file name.
    /// </summary>
    /// <param name="patientKey">The <see cref="Dto.Patient.PatientDto"/> key.</param>
    /// <param name="patientLastName">The <see cref="Dto.Patient.PatientDto"/> last name.</param>
    private static string BuildPatientImageFileName(int patientKey, object patientLastName)
    {
        var sb = new StringBuilder();
        // The patient key gets nine-digit padding here, unlike the six-digit padding used for the
        // patient folder name.
        sb.AppendFormat("{0:D9}_", patientKey);
        sb.AppendFormat("{0}", patientLastName);
        return sb.ToString();
    }

    /// <summary>
    /// Builds the finding image file name.
    /// </summary>
    /// <param name="findingKey">The <see cref="Dto.Finding.FindingDto"/> key.</param>
    private static string BuildFindingImageFileName(int findingKey)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("{0:D9}_", findingKey);
        sb.AppendFormat("{0}", "Finding");
        return sb.ToString();
    }
}
