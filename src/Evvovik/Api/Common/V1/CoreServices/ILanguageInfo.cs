/*
 * Exposes the current user's culture and the system's culture.
 */
using System.Globalization;

namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface ILanguageInfo
  {
    CultureInfo UserCulture { get; }
    CultureInfo SystemCulture { get; }
  }
}
