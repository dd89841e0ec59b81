/*
 * Writes a framed banner at Info level when the application starts, showing the title, build date
 * and version read from ApplicationInfo.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using System;

namespace Evvovik.Galdedor.PasswordTool.Extensions
{
  internal static class ILoggerExtensions
  {
    internal static void LogStartupInformation(this ILogger logger)
    {
      // Each field ends with CRLF, so it sits on its own line between the asterisk rules.
      logger.Info("\r\n" +
        "***********************************************************\r\n" +
        "****  Application starting up...\r\n" +
        "****  Title: " + ApplicationInfo.Title + "\r\n" +
        "****  BuildDate: " + ApplicationInfo.BuildDate + "\r\n" +
        "****  Version: " + ApplicationInfo.Version + "\r\n" +
        "***********************************************************\r\n");
    }

  }
}
