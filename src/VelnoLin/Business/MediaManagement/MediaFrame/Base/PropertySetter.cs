/*
 * Pairs a property's reflection metadata with the delegate that writes it. PropertySetHelper
 * matches requests against PropertyInfo and calls Set, which passes the value to the delegate
 * unchanged.
 */
using System;
using System.Reflection;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    internal class PropertySetter
    {
        private readonly Action<object> _setter;
        private PropertyInfo _propertyInfo;

        public PropertySetter(PropertyInfo propertyInfo, Action<object> setter)
        {
            _setter = setter;
            PropertyInfo = propertyInfo;
        }

        public PropertyInfo PropertyInfo
        {
            get
            {
                return _propertyInfo;
            }

            private set
            {
                _propertyInfo = value;
            }
        }

        public void Set(object value)
        {
            _setter(value);
        }
    }
}
