/*
 * A text block that supplies its own automation peer, whose IsControlElementCore always returns
 * true, so assistive tools report the text as a control element.
 */
namespace Evvovik.Presentation.PatientManagement
{
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    public class UiAutomationTextBlock : TextBlock
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AccessibleTextBlockAutomationPeer(this);
        }
    }

    internal class AccessibleTextBlockAutomationPeer : TextBlockAutomationPeer
    {
        public AccessibleTextBlockAutomationPeer(TextBlock textBlock)
            : base(textBlock)
        {
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }
    }
}
