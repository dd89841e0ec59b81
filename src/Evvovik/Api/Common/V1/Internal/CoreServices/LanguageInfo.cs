using System.Globalization;
using System.Threading;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Captures the constructing thread's cultures, so the values depend on which thread builds it.
    /// </summary>
    internal sealed class LanguageInfo : Api.Common.V1.CoreServices.ILanguageInfo
    {
        public LanguageInfo()
        {
            UserCulture = Thread.CurrentThread.CurrentUICulture;
            SystemCulture = Thread.CurrentThread.CurrentCulture;
        }

        public CultureInfo UserCulture { get; private set; }
        public CultureInfo SystemCulture { get; private set; }
    }
}
