using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.Core.Assertions
{
    /// <summary>
    /// Reads the name of a value from a lambda such as <c>() => request.Database</c>.
    /// </summary>
    public static class ExpressionHelper
    {
        /// <summary>
        /// Returns the member path of the lambda's body, e.g. "request.Database" for
        /// <c>() => request.Database</c> and "x" for a captured variable x; the conversion to object
        /// of a value type is looked through. Any other body gives its expression text.
        /// </summary>
        public static string GetName(Expression<Func<object>> nameExpression)
        {
            if (nameExpression == null)
            {
                return string.Empty;
            }

            var body = nameExpression.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
            {
                body = ((UnaryExpression)body).Operand;
            }

            var names = new Stack<string>();
            var member = body as MemberExpression;
            while (member != null)
            {
                names.Push(member.Member.Name);
                // A captured variable or this ends the path: its closure object has no name.
                if (member.Expression == null || member.Expression is ConstantExpression)
                {
                    return string.Join(".", names);
                }

                member = member.Expression as MemberExpression;
            }

            return body.ToString();
        }
    }
}
