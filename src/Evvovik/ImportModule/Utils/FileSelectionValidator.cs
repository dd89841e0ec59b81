using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.IO;

namespace Evvovik.ImportModule.Utils
{
    /// <summary>
    /// Accepts any number of files, or a single folder on its own.
    /// </summary>
    public class FileSelectionValidator : IFileSelectionValidator
    {
        public FileSelectionValidationResult Validate(IList<string> pathesAndFileNames)
        {
            if (pathesAndFileNames == null || pathesAndFileNames.Count == 0)
            {
                return new FileSelectionValidationResult(true, false, false);
            }

            int folderCount = pathesAndFileNames.Count(path => path.IsAccessibleDirectory());

            return new FileSelectionValidationResult(
                false,
                folderCount > 1,
                folderCount == 1 && pathesAndFileNames.Count > 1);
        }
    }
}
