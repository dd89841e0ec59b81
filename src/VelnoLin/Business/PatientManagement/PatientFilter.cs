/*
 * Holds one static flag for whether deleted patient data is shown, and passes its new value to
 * subscribed handlers each time the flag is set.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.PatientManagement
{
    public static class PatientFilter
    {
        private static bool _showDeletedData;

        private static VelnoLin.Tools.Weak.WeakMulticastDelegate _showDeletedDataChanged;

        public static event Action<bool> ShowDeletedDataChanged
        {
            add => _showDeletedDataChanged = VelnoLin.Tools.Weak.WeakMulticastDelegateOfType<VelnoLin.Tools.Weak.WeakMulticastDelegate>.CombineUnique(
                _showDeletedDataChanged, value);
            remove => _showDeletedDataChanged = VelnoLin.Tools.Weak.WeakMulticastDelegateOfType<VelnoLin.Tools.Weak.WeakMulticastDelegate>.Remove(
                _showDeletedDataChanged, value);
        }

        public static bool ShowDeletedData
        {
            get => _showDeletedData;
            set
            {
                _showDeletedData = value;
                // Runs on every assignment, even an unchanged value, so handlers may see the same
                // value repeatedly.
                RaiseShowDeletedDataChanged();
            }
        }


        private static void RaiseShowDeletedDataChanged()
        {
            // With no handlers added, the field is null and nothing is raised.
            _showDeletedDataChanged?.InvokeSafe(new object[] { ShowDeletedData });
        }
    }
}
