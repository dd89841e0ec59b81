/*
 * Splits a range operand into its start and end bounds, rejecting null, non-collection and
 * wrong-sized values.
 */
using System;
using System.Collections;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Query
{
    public abstract class QueryListUtils
    {
        public static void ExtractBetweenRange(object value, out object startValue, out object endValue)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (!(value is ICollection collection))
            {
                throw new Exception("Operand of query element must be  must be a collection.");
            }

            // Copying to an array lets any ICollection be indexed; e.g. a List holding 1 and 10
            // gives start 1 and end 10.
            object[] operands = collection.Cast<object>().ToArray();

            if (operands.Count() != 2)
            {
                throw new Exception("Only query elements with collection values that contain exactly two items are supported.");
            }

            startValue = operands[0];
            endValue = operands[1];
        }
    }
}
