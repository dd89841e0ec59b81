/*
 * Exposes a list item to UI Automation as a single-select item whose selection is read from and
 * written to the parent list's SelectedGuid rather than its own selection state. Select writes the
 * item's Guid to the list, and IsSelected compares the two values. Both first look up the item's
 * container again.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls.ListControls.Automation
{
    internal class GuidBasedSelectionListViewItemAutomationPeer : ListBoxItemAutomationPeer, ISelectionItemProvider
    {
        private GuidBasedSelectionListViewItem _owner;
        private GuidBasedSelectionListView _parent;

        public GuidBasedSelectionListViewItemAutomationPeer(object owner, GuidBasedSelectionListViewAutomationPeer parent)
            : base(owner, parent)
        {
            _parent = (GuidBasedSelectionListView)parent.Owner;
            // The owner argument is the data item, so its container is found through the parent's
            // generator; the result is null when no container exists for the item.
            _owner = (GuidBasedSelectionListViewItem)_parent.ItemContainerGenerator.ContainerFromItem(owner);
        }

        private GuidBasedSelectionListViewItem GetOwner()
        {
            // Fetched fresh from the generator on every call, so a stale or missing container is
            // never used.
            _owner = (GuidBasedSelectionListViewItem)_parent.ItemContainerGenerator.ContainerFromItem(Item);
            return _owner;
        }

        void ISelectionItemProvider.Select()
        {
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            var owner = GetOwner();
            if (owner == null)
            {
                throw new ElementNotAvailableException();
            }
            _parent.SelectedGuid = owner.Guid;
        }

        /// <summary>
        /// Only single selection, through SelectedGuid, is supported.
        /// </summary>
        void ISelectionItemProvider.AddToSelection() => throw new NotSupportedException();
        void ISelectionItemProvider.RemoveFromSelection() => throw new NotSupportedException();
        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                var owner = GetOwner();
                if (owner == null)
                {
                    return false;
                }
                var selectedGuid = owner.Guid;
                var providerGuid = _parent.SelectedGuid;

                var modified = selectedGuid.HasValue != providerGuid.HasValue;
                if (!modified && selectedGuid.HasValue)
                {
                    modified = selectedGuid.Value != providerGuid.Value;
                }

                return modified ? false : true;
            }
        }
    }
}
