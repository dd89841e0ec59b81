/*
 * Reads the name of the member that a lambda refers to, such as "encoding" from () => encoding,
 * for use in exception messages.
 */
using System;
using System.Linq.Expressions;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class SlidaExpression
    {
        /// <summary>
        /// A body that is a member access yields that member's name directly. A conversion wrapped
        /// around a member access yields the operand's name. Any other shape, or a null expression,
        /// yields an empty string.
        /// </summary>
        public static String GetName(Expression<Func<String>> expression)
        {
            if (expression == null)
            {
                return String.Empty;
            }
            var body = expression.Body as MemberExpression;
            if (body != null)
            {
                return body.Member.Name;
            }
            var unaryExpression = expression.Body as UnaryExpression;
            if (unaryExpression == null)
            {
                return String.Empty;
            }
            body = unaryExpression.Operand as MemberExpression;
            return body != null ? body.Member.Name : String.Empty;
        }

        /// <summary>
        /// Same lookup for lambdas typed as returning object. Here value-type members arrive
        /// wrapped in a Convert node, so the UnaryExpression branch is needed to reach them.
        /// </summary>
        public static String GetName(Expression<Func<Object>> expression)
        {
            if (expression == null)
            {
                return String.Empty;
            }
            var body = expression.Body as MemberExpression;
            if (body != null)
            {
                return body.Member.Name;
            }
            var unaryExpression = expression.Body as UnaryExpression;
            if (unaryExpression == null)
            {
                return String.Empty;
            }
            body = unaryExpression.Operand as MemberExpression;
            return body != null ? body.Member.Name : String.Empty;
        }
    }
}
