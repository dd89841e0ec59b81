/*
 * Turns an exception and its chain of inner exceptions into one log string. Flatten walks the
 * chain from the outermost exception inward, and ToLogString joins the non-blank messages and
 * appends only the outer exception's stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Galdedor.PasswordTool.Extensions
{
  public static class ExceptionExtensions
  {
    public static String ToLogString(this Exception ex, String additionalMessage = null)
    {
      // For messages "A" and "B" the joined result is "A |\nB". Aggregate has no seed, so it
      // throws if every message in the chain is blank.
      var exceptionMessages = ex.Flatten()
        .Where(x => !String.IsNullOrWhiteSpace(x.Message))
        .Select(x => $"{x.Message}")
        .Aggregate((current, next) => $"{current} |\n{next}");

      if (String.IsNullOrWhiteSpace(additionalMessage)) return $"Exception:'{exceptionMessages}';\nStackTrace:'{ex.StackTrace}'";
      else return $"Message:'{additionalMessage}';\nException:'{exceptionMessages}';\nStackTrace:'{ex.StackTrace}'";
    }
    /// <summary>
    /// Yields the exception itself, then each InnerException in turn, stopping at the first one
    /// that is null.
    /// </summary>
    public static IEnumerable<Exception> Flatten(this Exception source)
    {
      yield return source;
      while (source.InnerException != null)
      {
        source = source.InnerException;
        yield return source;
      }
    }

  }
}
