using VelnoLin.Tools.Weak;
using System;

// ReSharper disable once CheckNamespace Cause we want these classes to be here with the correct namespace, but we would physically like to split them in multiple files
namespace VelnoLin.Business.MediaManagement {
    /// <summary>
    /// Holds one process-wide switch; every filter sees the same value.
    /// </summary>
    public abstract class MediaFilter {
        private static bool _showDeletedData;
        private static WeakMulticastDelegate _showDeletedDataChangedHandlers;

        /// <summary>
        /// Called when the value of <see cref="ShowDeletedData"/> changes
        /// </summary>
        public static event Action<bool> ShowDeletedDataChanged {
            add {
                // CombineUnique keeps a handler from being registered twice, and weak references
                // let listeners be collected without unsubscribing.
                _showDeletedDataChangedHandlers = WeakMulticastDelegate.CombineUnique(_showDeletedDataChangedHandlers, value);
            }

            remove {
                _showDeletedDataChangedHandlers = WeakMulticastDelegate.Remove(_showDeletedDataChangedHandlers, value);

            }
        }

        public static bool ShowDeletedData {
            get => _showDeletedData;
            set {
                // Listeners are notified on every set, even when the value does not change.
                _showDeletedData = value;
                RaiseShowDeletedDataChanged();
            }
        }

        private static void RaiseShowDeletedDataChanged() {
            // Copies the field first so a concurrent add or remove cannot null it between the
            // check and the call.
            WeakMulticastDelegate temp = _showDeletedDataChangedHandlers;
            temp?.InvokeSafe(ShowDeletedData);
        }
    }
}
