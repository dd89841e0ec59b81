/*
 * Reports a sort change; the constructor takes the new value before the old one.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public class SortInfoChangedEventArgs : EventArgs
    {
        public SortInfo OldValue { get; }

        public SortInfo NewValue { get; }

        public SortInfoChangedEventArgs(SortInfo newValue, SortInfo oldValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
