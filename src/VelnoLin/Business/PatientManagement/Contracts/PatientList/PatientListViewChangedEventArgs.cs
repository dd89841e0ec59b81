/*
 * Reports a view change with a reason and an untyped Data object that receivers must cast
 * themselves.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public class PatientListViewChangedEventArgs : EventArgs
    {
        public PatientListViewChangedReason Reason { get; }

        public object Data { get; }

        public PatientListViewChangedEventArgs(PatientListViewChangedReason reason, object data)
        {
            Reason = reason;
            Data = data;
        }
    }
}
