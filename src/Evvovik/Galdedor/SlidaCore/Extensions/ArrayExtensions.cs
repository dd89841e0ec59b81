/*
 * Splits an array into the pieces found between occurrences of a delimiter sequence, comparing
 * elements with IEquatable. The loop scans left to right and compares a window the size of the
 * delimiter at each position. A match closes the current piece and scanning jumps past it.
 * Whatever follows the last match is added as a final piece. PreserveDelimiter keeps each match at
 * the end of the piece it closes. The trailing piece never carries a delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Flags so options can be combined; only PreserveDelimiter has an effect in the split.
        /// </summary>
        [Flags]
        public enum ArraySplitOptions
        {
            None = 0,
            PreserveDelimiter = 1
        }

        /// <summary>
        /// Same as the three-argument overload with None, so delimiters are dropped from the
        /// pieces.
        /// </summary>
        public static List<T[]> Split<T>(this T[] contentArray, T[] splitArray)
            where T : IEquatable<T>, new()
        {
            return Split<T>(contentArray, splitArray, ArraySplitOptions.None);
        }

        /// <summary>
        /// This extension mehtods splits an array at each occurrence of another array.
        /// </summary>
        /// <typeparam name="T">The type of an array element must implement IEquatable.</typeparam>
        /// <param name="contentArray">The content array.</param>
        /// <param name="splitArray">The "delimiter" array.</param>
        /// <param name="splitOptions">Options for the split. Passing PreserveDelimiter adds the delimiter to the result</param>
        /// <returns>the List of splitted arrays without their delimiters.</returns>
        public static List<T[]> Split<T>(this T[] contentArray, T[] splitArray, ArraySplitOptions splitOptions)
            where T : IEquatable<T>, new()
        {
            if (contentArray == null)
            {
                throw new ArgumentNullException("contentArray");
            }

            if (splitArray == null)
            {
                throw new ArgumentNullException("splitArray");
            }

            var resultArrays = new List<T[]>();
            // An empty delimiter, or content shorter than the delimiter, gives an empty list
            // rather than a list holding the content. For example, [5] split by [0,0] gives no
            // pieces at all.
            if (contentArray.Length < splitArray.Length || splitArray.Length < 1)
            {
                return resultArrays;
            }

            var contentArrayLength = contentArray.Length;
            var splitArrayLength = splitArray.Length;
            // The delimiter is wrapped once so that each window can be compared with
            // SequenceEqual, without copying the delimiter on every pass.
            var splitArrayAsSegment = new ArraySegment<T>(splitArray);

            // remember the start, so copying will work.
            var segmentStart = 0;
            Int32 segmentLength;

            // go i <= (length - delimiterSize) times so that the entire remaining array can be used to match the delimiter.
            for (var i = 0; i <= (contentArrayLength - splitArrayLength);)
            {
                // Checking the first element before building a segment skips most windows cheaply;
                // SequenceEqual then confirms the whole window.
                if (contentArray[i].Equals(splitArray[0]) &&
                    new ArraySegment<T>(contentArray, i, splitArrayLength).SequenceEqual(splitArrayAsSegment))
                {
                    // Example: splitting [1,2,0,3,0] by [0] matches at i=2 and i=4. This yields
                    // [1,2] and [3], or [1,2,0] and [3,0] with PreserveDelimiter. A leading
                    // delimiter yields an empty first piece.
                    segmentLength = i - segmentStart;
                    resultArrays.Add(
                        splitOptions.HasFlag(ArraySplitOptions.PreserveDelimiter)
                            ? new ArraySegment<T>(contentArray, segmentStart, segmentLength + splitArrayLength).ToArray()
                            : new ArraySegment<T>(contentArray, segmentStart, segmentLength).ToArray());

                    // segmentStart moves to the first element after the match, so the next piece
                    // starts there.
                    segmentStart = segmentStart + segmentLength + splitArrayLength;
                    // Jumping past the whole match means overlapping matches are not found.
                    // Splitting [0,0,0] by [0,0] matches only at 0 and leaves [0] as the rest.
                    i = i + splitArrayLength;
                }
                else
                {
                    i++;
                }
            }

            // copy the rest.
            if (segmentStart < contentArrayLength)
            {
                // A trailing delimiter leaves segmentStart equal to the length, so no empty
                // trailing piece is added.
                var rest = contentArrayLength - segmentStart;
                resultArrays.Add(
                        new ArraySegment<T>(contentArray, segmentStart, rest).ToArray());
            }

            return resultArrays;
        }
    }
}
