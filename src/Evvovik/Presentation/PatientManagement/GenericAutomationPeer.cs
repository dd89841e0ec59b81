/*
 * Builds the automation children from the base list plus peers found in the visual tree, so
 * assistive tools can reach elements that the base listing omits.
 */
namespace Evvovik.Presentation.PatientManagement
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Media;

    public class GenericAutomationPeer : UIElementAutomationPeer
    {
        public GenericAutomationPeer(UIElement owner)
            : base(owner)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Keeps the base children and appends the visual ones not already listed after them.
            var children = base.GetChildrenCore() ?? new List<AutomationPeer>();
            foreach (var peer in this.GetChildPeers(this.Owner))
            {
                // Skips peers the base already listed, so none is reported twice.
                if (!children.Contains(peer))
                {
                    children.Add(peer);
                }
            }

            return children;
        }

        /// <summary>
        /// Recurses through visual children: a child with its own peer is added, and a child
        /// without one is descended into, so its descendants are not lost.
        /// </summary>
        private List<AutomationPeer> GetChildPeers(UIElement element)
        {
            var children = new List<AutomationPeer>();

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var elem = VisualTreeHelper.GetChild(element, i) as UIElement;

                if (elem != null)
                {
                    var peer = UIElementAutomationPeer.CreatePeerForElement(elem);
                    if (peer != null)
                    {
                        children.Add(peer);
                    }
                    else
                    {
                        children.AddRange(this.GetChildPeers(elem));
                    }
                }
            }

            return children;
        }
    }
}
