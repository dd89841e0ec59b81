using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.IO;
using System.Text;
using Evvovik.ImportModule.Utils;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule.Helper
{
    /// <summary>
    /// Turns a selection of files and folders into the files to import, and a refused selection into its message.
    /// </summary>
    public class FileImportHelper
    {
        /// <summary>
        /// Files stay as they are; each folder is replaced by the files in it and in its subfolders, in path order.
        /// </summary>
        public static IEnumerable<string> FlattenDirectories(string[] pathesAndFileNames)
        {
            foreach (var path in pathesAndFileNames)
            {
                if (path.IsAccessibleDirectory())
                {
                    foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).OrderBy(file => file))
                    {
                        yield return file;
                    }
                }
                else
                {
                    yield return path;
                }
            }
        }

        /// <summary>
        /// Names the files that an import left out (failed or duplicate), the first 20 of them so that the message
        /// stays readable; null when every file was imported.
        /// </summary>
        public static string BuildImportFailedMessage(IImportResult result)
        {
            var notImported = result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates).ToList();
            if (!notImported.Any())
            {
                return null;
            }

            var message = new StringBuilder();
            message.AppendLine($"{Resources.Properties.Resources.ImportFailedMessage}:");
            foreach (var file in notImported.Take(20))
            {
                message.AppendLine(file);
            }

            return message.ToString();
        }

        public static string BuildMessageFromFileSelectionValidationResult(FileSelectionValidationResult validationResult)
        {
            if (validationResult.ContainsMultipleFolders)
            {
                return Resources.Properties.Resources.MultiFolderSelectionErrorMessage;
            }

            if (validationResult.ContainsFolderAndFiles)
            {
                return Resources.Properties.Resources.FolderFileCombinationErrorMessage;
            }

            return Resources.Properties.Resources.DefaultImportSelectionErrorMessage;
        }
    }
}
