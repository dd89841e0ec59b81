/*
 * Declares an exception whose only constructor demands a message.
 */
using System;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    public class PasswordValidationException : Exception
    {
        public PasswordValidationException(string message)
            : base(message)
        {
            // The check runs after the base constructor, so null, empty or whitespace text ends in
            // ArgumentException instead.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }
        }
    }
}
