using System.Globalization;

namespace Evvovik.Api.Common.V2.CoreServices
{
  public interface ILanguageInfo
  {
    CultureInfo UserCulture { get; }
    CultureInfo SystemCulture { get; }
  }
}
