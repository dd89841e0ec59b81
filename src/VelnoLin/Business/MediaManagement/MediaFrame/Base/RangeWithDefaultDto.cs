/*
 * Carries a minimum, a maximum and a default value of one comparable type as plain settable
 * properties. The IComparable constraint lets callers compare the three values, but nothing here
 * checks that the default lies between the minimum and the maximum.
 */
using System;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public class RangeWithDefaultDto<T> where T : IComparable<T>
    {
        private T _minimum;
        private T _maximum;
        private T _default;

        public T Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }

        public T Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        public T DefaultValue
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
            }
        }

    }
}
