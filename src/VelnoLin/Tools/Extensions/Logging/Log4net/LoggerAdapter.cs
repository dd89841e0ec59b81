/*
 * Wraps a log4net ILog behind the program's own ILogger contract. Each level's plain and exception
 * overloads forward directly. The Format overloads first build the text with string.Format and
 * then pass the finished string, so formatting runs even when the level is disabled, and a
 * malformed format throws FormatException in the caller. Every member reads _log at call time, so
 * a null _log makes each call throw.
 */
using log4net;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Diagnostics;

namespace VelnoLin.Tools.Extensions.Logging.Log4net
{
	public class LoggerAdapter : VelnoLin.Tools.Extensions.Logging.Contracts.ILogger
	{
		private ILog _log;

		/// <summary>
		/// Assigning this redirects all later calls on the adapter, including the enabled checks.
		/// </summary>
		public ILog Log
        {
			get
            {
				return _log;
            }
            set
            {
				_log = value;
            }
        }
		/// <summary>
		/// These are read from the wrapped logger on each access and never cached.
		/// </summary>
		public bool IsDebugEnabled => _log.IsDebugEnabled;
		public bool IsErrorEnabled => _log.IsErrorEnabled;
		public bool IsInfoEnabled => _log.IsInfoEnabled;
		public bool IsWarnEnabled => _log.IsWarnEnabled;

		public LoggerAdapter(ILog log)
		{
			_log = log;
		}

		public void Debug(object message, Exception exception)
		{
			_log.Debug(message, exception);
		}

		public void Debug(object message)
		{
			_log.Debug(message);
		}

		/// <summary>
		/// With a provider such as CultureInfo.InvariantCulture, numbers and dates format the same
		/// on every machine; the overloads without a provider use the current culture.
		/// </summary>
		public void DebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			string message = string.Format(provider, format, args);
			_log.Debug(message);
		}

		/// <summary>
		/// For example, DebugFormat("{0} of {1} in {2}", 3, 7, "set") logs "3 of 7 in set" at
		/// Debug.
		/// </summary>
		public void DebugFormat(string format, object arg0, object arg1, object arg2)
		{
			string message = string.Format(format, arg0, arg1, arg2);
			_log.Debug(message);
		}

		public void DebugFormat(string format, object arg0, object arg1)
		{
			string message = string.Format(format, arg0, arg1);
			_log.Debug(message);
		}

		public void DebugFormat(string format, object arg0)
		{
			string message = string.Format(format, arg0);
			_log.Debug(message);
		}

		/// <summary>
		/// A params array with too few items for the placeholders, such as "{0} {1}" with one
		/// argument, throws FormatException before anything is logged.
		/// </summary>
		public void DebugFormat(string format, params object[] args)
		{
			string message = string.Format(format, args);
			_log.Debug(message);
		}

		/// <summary>
		/// The Error group has the same shape as the Debug group, at Error level.
		/// </summary>
		public void Error(object message, Exception exception)
		{
			_log.Error(message, exception);
		}

		public void Error(object message)
		{
			_log.Error(message);
		}

		public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			string message = string.Format(provider, format, args);
			_log.Error(message);
		}

		public void ErrorFormat(string format, object arg0, object arg1, object arg2)
		{
			string message = string.Format(format, arg0, arg1, arg2);
			_log.Error(message);
		}

		public void ErrorFormat(string format, object arg0, object arg1)
		{
			string message = string.Format(format, arg0, arg1);
			_log.Error(message);
		}

		public void ErrorFormat(string format, object arg0)
		{
			string message = string.Format(format, arg0);
			_log.Error(message);
		}

		public void ErrorFormat(string format, params object[] args)
		{
			string message = string.Format(format, args);
			_log.Error(message);
		}

		/// <summary>
		/// The Info group has the same shape as the Debug group, at Info level.
		/// </summary>
		public void Info(object message, Exception exception)
		{
			_log.Info(message, exception);
		}

		public void Info(object message)
		{
			_log.Info(message);
		}

		public void InfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			string message = string.Format(provider, format, args);
			_log.Info(message);
		}

		public void InfoFormat(string format, object arg0, object arg1, object arg2)
		{
			string message = string.Format(format, arg0, arg1, arg2);
			_log.Info(message);
		}

		public void InfoFormat(string format, object arg0, object arg1)
		{
			string message = string.Format(format, arg0, arg1);
			_log.Info(message);
		}

		public void InfoFormat(string format, object arg0)
		{
			string message = string.Format(format, arg0);
			_log.Info(message);
		}

		public void InfoFormat(string format, params object[] args)
		{
			string message = string.Format(format, args);
			_log.Info(message);
		}

		/// <summary>
		/// The Warn group has the same shape as the Debug group, at Warn level.
		/// </summary>
		public void Warn(object message, Exception exception)
		{
			_log.Warn(message, exception);
		}

		public void Warn(object message)
		{
			_log.Warn(message);
		}

		public void WarnFormat(IFormatProvider provider, string format, params object[] args)
		{
			string message = string.Format(provider, format, args);
			_log.Warn(message);
		}

		public void WarnFormat(string format, object arg0, object arg1, object arg2)
		{
			string message = string.Format(format, arg0, arg1, arg2);
			_log.Warn(message);
		}

		public void WarnFormat(string format, object arg0, object arg1)
		{
			string message = string.Format(format, arg0, arg1);
			_log.Warn(message);
		}

		public void WarnFormat(string format, object arg0)
		{
			string message = string.Format(format, arg0);
			_log.Warn(message);
		}

		public void WarnFormat(string format, params object[] args)
		{
			string message = string.Format(format, args);
			_log.Warn(message);
		}

		/// <summary>
		/// Implemented explicitly, as the Log property already takes the name.
		/// </summary>
		void VelnoLin.Tools.Extensions.Logging.Contracts.ILogger.Log(string message)
		{
			// A plain message sent through the contract's Log goes out at Info level.
			_log.Info(message);
		}

		void VelnoLin.Tools.Extensions.Logging.Contracts.ILogger.Log(Exception exception)
		{
			// The exception's Message becomes the text at Error level; a null exception throws
			// NullReferenceException here.
			_log.Error(exception.Message, exception);
		}

		public void LogError(string message)
		{
			// Same as Error(object), but takes a string.
			_log.Error(message);
		}

		public void ErrorMultiline(string[] lines, Exception exception)
		{
			// Joins the lines with the platform newline; for example ["a", "b"] becomes "a",
			// newline, "b". The result is logged as one Error event carrying the exception.
			_log.Error(string.Join(Environment.NewLine, lines), exception);
		}

		/// <summary>
		/// Calls to this method are compiled only in builds that define the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		private static void DisplayErrorToUser(string message)
		{
		}
	}
}
