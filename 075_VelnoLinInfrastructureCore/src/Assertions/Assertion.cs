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

        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new FenterixInvalidValueException(name, null, NullHint);
            }
        }

        public static void NotNull(object value, Expression<Func<object>> nameExpression)
        {
            if (value == null)
            {
                throw new FenterixInvalidValueException(nameExpression, null, NullHint);
            }
        }

        /// <summary>
        /// The lambda gives both the value and its name.
        /// </summary>
        public static void NotNull(Expression<Func<object>> valueExpression)
        {
            NotNull(valueExpression.Compile().Invoke(), valueExpression);
        }

        public static void NotNullOrEmpty(string value, string name)
        {
            NotNull(value, name);
            if (value.Length == 0)
            {
                throw new FenterixInvalidValueException(name, value, EmptyHint);
            }
        }

        public static void NotNullOrEmpty(string value, Expression<Func<object>> nameExpression)
        {
            // The name is read from the lambda only when the check fails.
            if (string.IsNullOrEmpty(value))
            {
                NotNullOrEmpty(value, ExpressionHelper.GetName(nameExpression));
            }
        }

        public static void NotNullOrEmpty(Expression<Func<object>> valueExpression)
        {
            NotNullOrEmpty((string)valueExpression.Compile().Invoke(), valueExpression);
        }

        /// <summary>
        /// Rejects null, empty and a string made only of whitespace, each with its own hint.
        /// </summary>
        public static void NotNullOrWhiteSpace(string value, string name)
        {
            NotNullOrEmpty(value, name);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new FenterixInvalidValueException(name, value, WhiteSpaceHint);
            }
        }

        public static void NotNullOrWhiteSpace(string value, Expression<Func<object>> nameExpression)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                NotNullOrWhiteSpace(value, ExpressionHelper.GetName(nameExpression));
            }
        }

        public static void NotNullOrWhiteSpace(Expression<Func<object>> valueExpression)
        {
            NotNullOrWhiteSpace((string)valueExpression.Compile().Invoke(), valueExpression);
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

        public static void TypeIs<T>(object value)
        {
            if (!(value is T))
            {
                throw new FenterixInvalidTypeException(typeof(T), value?.GetType(), value, $"Value is expected to be of type '{typeof(T).FullName}'.");
            }
        }

        public static void Fail(string message)
        {
            throw new FenterixAssertionFailedException(message);
        }
    }
}
