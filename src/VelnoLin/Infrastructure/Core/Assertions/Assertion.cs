using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.Assertions
{
    /// <summary>
    /// Checks of arguments and states. A value check that fails throws a
    /// <see cref="FenterixInvalidValueException"/> with the value's name, a type check a
    /// <see cref="FenterixInvalidTypeException"/>, and a failed condition a
    /// <see cref="FenterixAssertionFailedException"/> with the message.
    /// </summary>
    public static class Assertion
    {
        private const string NullHint = "Value must not be null.";
        private const string EmptyHint = "String must not be empty.";
        private const string WhiteSpaceHint = "String must not be whitespace.";

        public static void NotNull(object variable, string paramName)
        {
            if (variable == null)
            {
                throw new FenterixInvalidValueException(paramName, null, NullHint);
            }
        }

        /// <summary>
        /// The name is read from the lambda, e.g. <c>() => request</c>, only when the check fails.
        /// </summary>
        public static void NotNull(object variable, Expression<Func<object>> expression)
        {
            if (variable == null)
            {
                throw new FenterixInvalidValueException(expression, null, NullHint);
            }
        }

        /// <summary>
        /// The lambda gives both the value and its name.
        /// </summary>
        public static void NotNull(Expression<Func<object>> expression)
        {
            NotNull(expression.Compile().Invoke(), expression);
        }

        public static void NotNullOrEmpty(string variable, string paramName)
        {
            NotNull(variable, paramName);
            if (variable.Length == 0)
            {
                throw new FenterixInvalidValueException(paramName, variable, EmptyHint);
            }
        }

        public static void NotNullOrEmpty(string variable, Expression<Func<object>> expression)
        {
            if (string.IsNullOrEmpty(variable))
            {
                NotNullOrEmpty(variable, ExpressionHelper.GetName(expression));
            }
        }

        public static void NotNullOrEmpty(Expression<Func<object>> expression)
        {
            NotNullOrEmpty((string)expression.Compile().Invoke(), expression);
        }

        /// <summary>
        /// Rejects null, empty and a string made only of whitespace, each with its own hint.
        /// </summary>
        public static void NotNullOrWhiteSpace(string variable, string paramName)
        {
            NotNullOrEmpty(variable, paramName);
            if (string.IsNullOrWhiteSpace(variable))
            {
                throw new FenterixInvalidValueException(paramName, variable, WhiteSpaceHint);
            }
        }

        public static void NotNullOrWhiteSpace(string variable, Expression<Func<object>> expression)
        {
            if (string.IsNullOrWhiteSpace(variable))
            {
                NotNullOrWhiteSpace(variable, ExpressionHelper.GetName(expression));
            }
        }

        public static void NotNullOrWhiteSpace(Expression<Func<object>> expression)
        {
            NotNullOrWhiteSpace((string)expression.Compile().Invoke(), expression);
        }

        public static void IsTrue(bool condition)
        {
            if (!condition)
            {
                throw new FenterixAssertionFailedException();
            }
        }

        /// <summary>
        /// With arguments, the message is a format string for them; without, it is taken as it is.
        /// </summary>
        public static void IsTrue(bool condition, string message, params object[] args)
        {
            if (!condition)
            {
                Fail(args == null || args.Length == 0 ? message : ExceptionHelper.FormatStringSavely(message, args));
            }
        }

        public static void TypeIs<T>(object variable)
        {
            if (!(variable is T))
            {
                throw new FenterixInvalidTypeException(typeof(T), variable?.GetType(), variable, $"Value is expected to be of type '{typeof(T).FullName}'.");
            }
        }

        public static void Fail(string message)
        {
            throw new FenterixAssertionFailedException(message);
        }
    }
}
