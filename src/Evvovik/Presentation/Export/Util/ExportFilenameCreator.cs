/*
 * Builds exported image file names and preview labels from the patient name, workspace title and
 * instance, media descriptor and creation time. On request the real patient is swapped for an
 * anonymous one, volumes also get their frame type, and single slices get a number.
 */
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.PatientManagement.Contracts;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Presentation.Export.Util
{
    internal static class ExportFilenameCreator
    {
        public static string CreateExportFilename(ExportableImageViewInfoExt exportableImageViewInfo, string extension, bool anonymize, int itemNumber)
        {
            // When anonymize is set, the name parts come from a new AnonymousPatient instead of
            // the patient of the media's root node.
            var patient = anonymize ? (IPatientModel)new AnonymousPatient() : exportableImageViewInfo.MediaBase.RootNode.Patient;

            string applicationContextString;
            if (exportableImageViewInfo.MediaBase is IVolumeModel)
            {
                applicationContextString =
                    $"{exportableImageViewInfo.MediaDescriptorName}_{exportableImageViewInfo.MediaBase.CreationTimeStamp.ToString("yyyyMMdd_HHmmss")}_{exportableImageViewInfo.MediaFrameTypeName}";
            }
            else
            {
                applicationContextString = $"{exportableImageViewInfo.MediaDescriptorName}_{exportableImageViewInfo.MediaBase.CreationTimeStamp.ToString("yyyyMMdd_HHmmss")}";
            }

            // An itemNumber of zero or below gives the name for the whole item. A positive number
            // is added in parentheses; for example, 3 with ".png" ends the name in "(3).png".
            if (itemNumber <= 0)
            {
                return RemoveInvalidPathCharacters($"{patient.LastName}_{patient.FirstName}_{exportableImageViewInfo.WorkspaceTitle}({exportableImageViewInfo.WorkspaceInstance})_{applicationContextString}{extension}");
            }
            else //individual slice information
            {
                return RemoveInvalidPathCharacters($"{patient.LastName}_{patient.FirstName}_{exportableImageViewInfo.WorkspaceTitle}({exportableImageViewInfo.WorkspaceInstance})_{applicationContextString}({itemNumber}){extension}");
            }
        }

        public static string CreateExportPreviewDisplayName(ExportableImageViewInfoExt exportableImageViewInfo)
        {
            return $"{exportableImageViewInfo.WorkspaceTitle}({exportableImageViewInfo.WorkspaceInstance})_{exportableImageViewInfo.ViewTitle}";
        }

        private static string RemoveInvalidPathCharacters(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Each invalid file-name character becomes '#', so the length stays the same; for
            // example, "a/b" becomes "a#b".
            return new string(fileName.Select(it => invalidChars.Contains(it) ? '#' : it).ToArray());

        }
    }
}
