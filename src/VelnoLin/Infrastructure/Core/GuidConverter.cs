/*
 * Parses text into a Guid without throwing: any parse failure, including null input, returns
 * Guid.Empty and a message naming the exception type and the input.
 */
using System;

namespace VelnoLin.Infrastructure.Core
{
    public abstract class GuidConverter
    {
        public static Guid ConvertFrom(string value, out string errorMessage)
        {
            Guid result;

            errorMessage = string.Empty;
            try
            {
                result = Guid.Parse(value);
            }
            catch (Exception ex)
            {
                result = Guid.Empty;
                errorMessage = $"{ex.GetType().FullName} on converting '{value}' to GUID. {ex.Message}";
            }

            return result;
        }
    }
}
