/*
 * Shared limits, length constants and a date marker used across the domain, plus two helpers: one
 * cuts a string to a maximum length, the other formats a date unless it equals the marker.
 */
using System;

namespace Evvovik.Quatato.Domain
{
    public class GlobalDefs
    {
        public static readonly int MinMonth = 1;
        public static readonly int MaxMonth = 12;
        public static readonly int Lenght50 = 50;
        /// <summary>
        /// GetShortDateString compares against this value and returns "" for it instead of a
        /// formatted date.
        /// </summary>
        public static readonly DateTime DateTimeInitValue = new DateTime(1800, 1, 1);

        public static readonly int Length100 = 100;
        public static readonly int Length1024 = 1024;
        public static readonly int Length15 = 15;
        public static readonly int Length20 = 20;
        public static readonly int Length30 = 30;
        public static readonly int Length512 = 512;


        public static string GetLengthCheckedValue(string stringToCheck, int length)
        {
            // Null passes through before the length check, so a null string never throws, even
            // with length 0.
            if (stringToCheck == null) { return stringToCheck; }
            
            if (length <= 0)
                throw new ArgumentOutOfRangeException("length must be greater than 0");

            if (stringToCheck.Length <= length)
                return stringToCheck;

            // Example: "abcdef" with length 4 returns "abcd".
            return stringToCheck.Substring(0, length);
        }

        public static string GetShortDateString(DateTime dtInput)
        {
            if (dtInput == DateTimeInitValue)
            {
                return "";
            }
            return dtInput.ToShortDateString();
        }

    }
}
