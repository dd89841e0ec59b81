/*
 * Checks a list of selected paths and file names and returns a validation result.
 */
using System.Collections.Generic;

namespace Evvovik.ImportModule.Utils
{
  public interface IFileSelectionValidator
  {
    FileSelectionValidationResult Validate(IList<string> pathesAndFileNames);
  }
}
