using System;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    ///   Helper class for generating os exception.
    /// </summary>
    public class ExceptionHelper
    {
        /// <summary>
        ///   Formatting exception string.
        /// </summary>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string FormatStringSavely(string formatString, params object[] args)
        {
            // A null args array becomes empty, so both string.Format and the fallback join get a
            // usable array.
            if (args == null)
            {
                args = new object[] { };
            }
            string formattedString;
            try
            {
                // A malformed placeholder or too few arguments make string.Format throw; that
                // failure must not hide the error being reported.
                formattedString = string.Format(formatString, args);
            }
            catch
            {
                // On a format failure, the raw format string is kept and the arguments are
                // appended, e.g. "Id {0" with 5 gives "Id {0 (5)".
                formattedString = formatString + " (" + string.Join(",", args) + ")";
            }
            return formattedString;
        }

        /// <summary>
        ///   Throws an exception if the errorMessage string is not null or whitespace.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="errorMessage"></param>
        /// <param name="exceptionFunc"></param>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        public static void ThrowExceptionOnErrorMessage<T>(
            string errorMessage,
            Func<string, T> exceptionFunc,
            string formatString,
            params object[] args)
            where T : Exception
        {
            ThrowExceptionIfNotNullOrWhitespace(errorMessage, exceptionFunc, formatString, args);
        }

        /// <summary>
        ///   Throws an exception on the error text.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="exceptionFunc"></param>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        public static void ThrowExceptionIfNotNullOrWhitespace<T>(
            string text,
            Func<string, T> exceptionFunc,
            string formatString,
            params object[] args)
            where T : Exception
        {
            // The factory is checked before the text test, so a null factory is reported even when
            // nothing would be thrown.
            Assertion.NotNull(exceptionFunc, () => exceptionFunc);
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // The checked text is appended after ". ", so the caller's context comes first and the
            // offending text follows it.
            throw exceptionFunc(FormatStringSavely(formatString, args) + ". " + text);
        }

        /// <summary>
        ///   Throws an exception if the text is not whitespace.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="exceptionFunc"></param>
        public static void ThrowExceptionIfNotNullOrWhitespace<T>(
            string text,
            Func<Exception> exceptionFunc)
            where T : Exception
        {
            // The factory is not checked for null and T is never used; the exception comes only
            // from the parameterless factory.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            throw exceptionFunc();
        }

        /// <summary>
        ///   Throws an exception if errorMessage is null or whitespace.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="exceptionFunc"></param>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        public static void ThrowExceptionIfNullOrWhitespace<T>(
            string text,
            Func<string, T> exceptionFunc,
            string formatString,
            params object[] args)
            where T : Exception
        {
            Assertion.NotNull(exceptionFunc, () => exceptionFunc);
            // Only null, empty or whitespace-only text throws here; any visible character makes
            // the check pass.
            if (!string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // The text appended here is always null, empty or whitespace, so the message
            // effectively ends with ". ".
            throw exceptionFunc(FormatStringSavely(formatString, args) + ". " + text);
        }

        /// <summary>
        /// Throws an exception if the value is false.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="exceptionFunc"></param>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        public static void ThrowExceptionIfFalse<T>(
            bool value,
            Func<string, T> exceptionFunc,
            string formatString,
            params object[] args)
            where T : Exception
        {
            Assertion.NotNull(exceptionFunc, () => exceptionFunc);
            if (value)
            {
                return;
            }
            // Unlike the text checks, only the formatted message is passed, with no ". " suffix.
            throw exceptionFunc(FormatStringSavely(formatString, args));
        }

        /// <summary>
        /// Throws an exception if the value is true.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="exceptionFunc"></param>
        /// <param name="formatString"></param>
        /// <param name="args"></param>
        public static void ThrowExceptionIfTrue<T>(
            bool value,
            Func<string, T> exceptionFunc,
            string formatString,
            params object[] args)
            where T : Exception
        {
            Assertion.NotNull(exceptionFunc, () => exceptionFunc);
            if (!value)
            {
                return;
            }
            throw exceptionFunc(FormatStringSavely(formatString, args));
        }
    }
}
