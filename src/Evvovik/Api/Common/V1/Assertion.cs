/*
 * Argument guards that throw a plain System.Exception naming the parameter or carrying a message
 * when a check fails, and return silently otherwise.
 */
using System;

namespace Evvovik.Api.Common.V1
{
  internal static class Assertion
  {
    public static void NotNull(object value, string name)
    {
      if (value == null)
      {
        throw new Exception($"Value must not be null: {name}");
      }
    }

    public static void NotNullOrEmpty(string value, string name)
    {
      if (value == null)
      {
        throw new Exception($"Value must not be null: {name}");
      }

      if (value.Length == 0)
      {
        throw new Exception($"String must not be empty: {name}");
      }
    }

    /// <summary>
    /// Null and empty each get their own message before the scan runs. The loop stops at the first
    /// non-whitespace character, so "  a" passes and "\t " throws.
    /// </summary>
    public static void NotNullOrWhiteSpace(string value, string name)
    {
      if (value == null)
      {
        throw new Exception($"Value must not be null: {name}");
      }

      if (value.Length == 0)
      {
        throw new Exception($"String must not be empty: {name}");
      }

      var whitespace = true;

      foreach (var ch in value)
      {
        if (!char.IsWhiteSpace(ch))
        {
          whitespace = false;
          break;
        }
      }

      if (whitespace)
      {
        throw new Exception($"String must not be whitespace: {name}");
      }
    }

    /// <summary>
    /// Without a message the exception text cannot say which check failed; the overload below
    /// appends a caller-supplied message.
    /// </summary>
    public static void IsTrue(bool condition)
    {
      if (!condition)
      {
        throw new Exception($"Assertion failed. Expression validation failed.");
      }
    }

    public static void IsTrue(bool condition, string message)
    {
      if (!condition)
      {
        throw new Exception($"Assertion failed. {message}");
      }
    }
  }
}
