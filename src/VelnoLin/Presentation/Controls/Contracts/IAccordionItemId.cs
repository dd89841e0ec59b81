/*
 * Contract for anything that can report a string identifier for itself.
 */
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls.Contracts
{
    public interface IAccordionItemId
    {
        string GetItemId();
    }
}
