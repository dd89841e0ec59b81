/*
 * Throws ArgumentNullException when the extended object is null, naming the parameter through the
 * member referenced by the expression.
 */
using System;
using System.Linq.Expressions;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class AssertionExtensions
    {
        public static void AssertNotNull(this Object context, Expression<Func<Object>> objectFunc)
        {
            if (context != null)
            {
                return;
            }
            // Only the receiver is tested; the expression supplies the parameter name and is never
            // evaluated.
            throw new ArgumentNullException(SlidaExpression.GetName(objectFunc));
        }
    }
}
