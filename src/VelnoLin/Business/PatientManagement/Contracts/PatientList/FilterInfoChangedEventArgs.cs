/*
 * Reports a filter change; note the constructor takes the new value first and the old second.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public class FilterInfoChangedEventArgs : EventArgs
    {
        public FilterInfo OldValue { get; }

        public FilterInfo NewValue { get; }

        public FilterInfoChangedEventArgs(FilterInfo newValue, FilterInfo oldValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
