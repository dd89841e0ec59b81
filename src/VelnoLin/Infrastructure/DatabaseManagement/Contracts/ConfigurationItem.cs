/*
 * Holds one key/value setting under a group key, with a validity check, an integer conversion and
 * a log text.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class ConfigurationItemExtensions
    {
        /// <summary>
        /// Only Key must be non-blank; GroupKey and Value are not checked.
        /// </summary>
        public static void Assert(this ConfigurationItem item)
        {
            Assertion.NotNull(item, () => item);
            Assertion.NotNullOrWhiteSpace(item.Key, () => item.Key);
        }

        /// <summary>
        /// Parses with int.TryParse: "42" gives 42, while "4.2", "" or a null Value throws
        /// InvalidCastException with the text in the message.
        /// </summary>
        public static int ValueToInt(this ConfigurationItem item)
        {
            if (!int.TryParse(item.Value, out var result))
            {
                throw new InvalidCastException($"The value '{item.Value}' cannot be casted to {typeof(int).FullName}.");
            }
            return result;
        }

        public static string ToLogMessage(this ConfigurationItem item)
        {
            return item != null
                ? $"Group  key: '{item.GroupKey}'. Key: '{item.Key}'. Value: '{item.Value}'."
                : "Configuration item: null.";
        }
    }

    public class ConfigurationItem
    {
        public ConfigurationGroupKey GroupKey { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
