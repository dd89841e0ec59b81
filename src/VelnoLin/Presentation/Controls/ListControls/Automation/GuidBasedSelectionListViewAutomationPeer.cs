using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using VelnoLin.Presentation.Controls.ListControls;

namespace VelnoLin.Presentation.Controls.ListControls.Automation
{
    /// <summary>
    /// Exposes <see cref="T:VelnoLin.Presentation.Controls.ListControls.GuidBasedSelectionListView"/> types to UI Automation.
    /// </summary>
    /// <seealso cref="T:System.Windows.Automation.Peers.ListViewAutomationPeer" />
    /// <seealso cref="T:System.Windows.Automation.Provider.ISelectionProvider" />
    internal class GuidBasedSelectionListViewAutomationPeer : ListViewAutomationPeer, ISelectionProvider
    {
        /// <summary>
        /// Gets or sets the view automation peer.
        /// </summary>
        /// <value> The view automation peer. </value>
        protected internal new IViewAutomationPeer ViewAutomationPeer
        {
            // Hides the base property only to widen access; reads and writes go straight to the
            // base value.
            get
            {
                return base.ViewAutomationPeer;
            }
            set
            {
                base.ViewAutomationPeer = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:VelnoLin.Presentation.Controls.ListControls.Automation.GuidBasedSelectionListViewAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="T:VelnoLin.Presentation.Controls.ListControls.GuidBasedSelectionListView"/> instance that is associated
        /// with this <see cref="T:VelnoLin.Presentation.Controls.ListControls.Automation.GuidBasedSelectionListViewAutomationPeer"/>.
        /// </param>
        public GuidBasedSelectionListViewAutomationPeer(GuidBasedSelectionListView owner)
            : base((ListView)owner)
        {
            object view = owner.View;
            // The view's peer factory is reached by reflection over public and non-public instance
            // methods; if the view is null or has no such method, the peer stays null and no view
            // layout is exposed.
            object viewAutomationPeer = ((view != null) ? view.GetType().GetMethod("GetAutomationPeer", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic)?.Invoke(owner.View, new object[1] { owner }) : null);
            base.ViewAutomationPeer = (IViewAutomationPeer)viewAutomationPeer;
        }

        /// <summary>
        /// Creates the <see cref="T:System.Windows.Automation.Peers.ItemAutomationPeer" /> instance that is associated with the given item and its associated
        /// <see cref="T:VelnoLin.Presentation.Controls.ListControls.GuidBasedSelectionListView" />.
        /// </summary>
        /// <param name="item">The item to create the peer for.</param>
        /// <returns>
        /// The new <see cref="T:System.Windows.Automation.Peers.ItemAutomationPeer"/>.
        /// </returns>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Every row gets the identifier-aware item peer, so row selection state matches this
            // peer's selection.
            return new GuidBasedSelectionListViewItemAutomationPeer(item, this);
        }

        /// <summary>
        /// Returns the providers of the rows currently in the owner's identifier-based selection.
        /// </summary>
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            global::System.Collections.Generic.List<GuidBasedSelectionListViewItem> selectedItems = new global::System.Collections.Generic.List<GuidBasedSelectionListViewItem>();
            GuidBasedSelectionListView guidBasedSelectionListView = (GuidBasedSelectionListView)base.Owner;
            // The owner's selection collection is locked only while copying, so peers are built
            // from a snapshot and the lock is not held during peer creation.
            lock (guidBasedSelectionListView.InternallySelectedItems)
            {
                selectedItems.AddRange(guidBasedSelectionListView.InternallySelectedItems);
            }
            // An empty selection yields null rather than an empty array.
            if (selectedItems.Count <= 0)
            {
                return null;
            }
            global::System.Collections.Generic.List<IRawElementProviderSimple> selectionProviders = new global::System.Collections.Generic.List<IRawElementProviderSimple>();
            foreach (GuidBasedSelectionListViewItem item in selectedItems)
            {
                // Peers are looked up by each selected item's content, not by the container; items
                // whose peer is not a selector item peer are left out of the result.
                SelectorItemAutomationPeer selectorItemAutomationPeer = base.FindOrCreateItemAutomationPeer(item.Content) as SelectorItemAutomationPeer;
                if (selectorItemAutomationPeer != null)
                {
                    selectionProviders.Add(ProviderFromPeer(selectorItemAutomationPeer));
                }
            }
            return selectionProviders.ToArray();
        }
    }
}
