using System.Collections;
using System.Collections.Generic;

namespace Evvovik.Api.AppServicesTools.Validation
{
    /// <summary>
    /// Rules on one array property; a null array has no entries.
    /// </summary>
    public class ArrayPropertyRules
    {
        private readonly string _propertyName;
        private int? _maximumCount;

        internal ArrayPropertyRules(string propertyName)
        {
            _propertyName = propertyName;
        }

        public ArrayPropertyRules ContainsAMaximumOf(int maximumCount)
        {
            _maximumCount = maximumCount;
            return this;
        }

        internal IEnumerable<string> Check(ICollection value)
        {
            if (_maximumCount.HasValue && value != null && value.Count > _maximumCount.Value)
            {
                yield return $"{_propertyName} must not hold more than {_maximumCount.Value} entries.";
            }
        }
    }
}
