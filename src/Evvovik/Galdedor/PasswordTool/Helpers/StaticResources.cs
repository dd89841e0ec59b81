/*
 * Shared read-only settings for the password tool. They cover service control and its timeout,
 * retry count and delay, supported language codes and the name of the media share config file.
 */
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Users;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;

namespace Evvovik.Galdedor.PasswordTool.Helpers
{
  public abstract class StaticResources
  {
    public static readonly string RkbServiceName = "RkbService";
    public static readonly int StartStopServiceTimeout = 90;
    public static readonly int NumberOfRetryAttempts = 3;
    public static readonly int RetryAttemptsDelayFactor = 2;
    public static readonly TimeSpan RetryAttemptsDelay = TimeSpan.FromSeconds(5);
    /// <summary>
    /// AsReadOnly wraps the list, so callers cannot add or remove language codes through this
    /// field.
    /// </summary>
    public static readonly IReadOnlyList<string> SupportedLanguages =
      new List<string> { "de", "en", "it", "fr", "es" }.AsReadOnly();
    public static readonly string MediaShareConfigFileName = "MediaShare.config";
  }
}
