using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Evvovik.Api.AppServicesTools.Validation
{
    /// <summary>
    /// Rules on the properties of a request body of type <typeparamref name="T"/>. The rules are
    /// declared once (StringProp, ArrayProp) and checked by <see cref="Validate"/>; a missing body is a
    /// violation of its own.
    /// </summary>
    public class Validator<T> where T : class
    {
        private readonly List<Func<T, IEnumerable<string>>> _propertyChecks = new List<Func<T, IEnumerable<string>>>();

        public StringPropertyRules StringProp(Expression<Func<T, string>> property)
        {
            var rules = new StringPropertyRules(PropertyName(property));
            var getValue = property.Compile();
            _propertyChecks.Add(instance => rules.Check(getValue(instance)));
            return rules;
        }

        public ArrayPropertyRules ArrayProp<TItem>(Expression<Func<T, TItem[]>> property)
        {
            var rules = new ArrayPropertyRules(PropertyName(property));
            var getValue = property.Compile();
            _propertyChecks.Add(instance => rules.Check(getValue(instance)));
            return rules;
        }

        public ValidationViolations Validate(T instance)
        {
            if (instance == null)
            {
                return new ValidationViolations(new[] { typeof(T).Name + " must be given." });
            }

            return new ValidationViolations(_propertyChecks.SelectMany(check => check(instance)).ToList());
        }

        private static string PropertyName(LambdaExpression property)
        {
            var member = property.Body as MemberExpression;
            return member != null ? member.Member.Name : property.Body.ToString();
        }
    }
}
