/*
 * Writes a fixed startup banner to a logger with the title, build date and version from
 * ApplicationInfo. It follows the banner with one Info line each for the runtime version, current
 * and UI culture, command line, OS and process bitness, and machine name.
 */
using System;
using System.Globalization;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;

namespace WELVEZA.Extensions
{
	/// <summary>
	/// <see langword="class"/> to extend the <see cref="ILogger"/> functionality.
	/// </summary>
	public static class ILoggerExtensions
	{
		/// <summary>
		/// Logs constant strartup infos.
		/// </summary>
		/// <param name="logger">The logger to be written to.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="logger"/> is <see langword="null"/>.</exception>
		public static void LogStartupInfos([NotNull]this ILogger logger)
		{
			// A null logger is rejected before anything is logged, so a caller never gets a
			// partial banner.
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			logger.Info("\r\n***********************************************************\r\n****  Application starting up...\r\n****  Title:     " + ApplicationInfo.Title + "\r\n****  BuildDate: " + ApplicationInfo.BuildDate + "\r\n****  Version:   " + ApplicationInfo.Version + "\r\n***********************************************************");
			logger.Info(string.Format("Common language runtime version: {0}.", Environment.Version));
			logger.Info(string.Format("Curent culture:                  {0}. Current UI culture: {1}", CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture));
			logger.Info("Commandline:                     " + Environment.CommandLine);
			// Bitness is written as "64" or "32" from the boolean. A 32-bit process on a 64-bit OS
			// therefore logs 64 here and 32 on the next line.
			logger.Info("OS architecture:                 " + (Environment.Is64BitOperatingSystem ? "64" : "32") + "-bit");
			logger.Info("Running process architecture:    " + (Environment.Is64BitProcess ? "64" : "32") + "-bit");
			logger.Info("Machine name:                    " + Environment.MachineName);
		}
	}
}
