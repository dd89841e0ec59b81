/*
 * Object exposed to page scripts. It provides the entry assembly's version, read once at
 * construction, and a logMessage method that sends a message to a named logger at a level given as
 * a string.
 */
using System;
using System.Reflection;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView {
	public class ClientContextExtensions {
		private readonly ILoggerService _loggerService;

		public ClientContextExtensions(ILoggerService loggerService) {
			sidexisVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
			_loggerService = loggerService;
		}

		public string sidexisVersion { get; }

		public void logMessage(string level, string logName, string message) {
			var logger = _loggerService.GetLogger(logName);

			// Matching is exact and case-sensitive. Any other level, such as "warn" or "Trace",
			// drops the message silently.
			switch(level) {
				case ("Debug"):
					logger.Debug(message);
					break;
				case ("Error"):
					logger.Error(message);
					break;
				case ("Info"):
					logger.Info(message);
					break;
				case ("Warn"):
					logger.Warn(message);
					break;
			}
		}
	}
}
