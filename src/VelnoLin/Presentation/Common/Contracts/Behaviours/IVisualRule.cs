using System.Windows;

namespace VelnoLin.Presentation.Common.Contracts.Behaviours
{
    /// <summary>
    /// Represents a rule regarding the changes of the visual appearance of a UI component
    /// </summary>
    public interface IVisualRule
    {
        /// <summary>
        /// Applies a new visual look based on the current size
        /// </summary>
        /// <param name="newSize">Currently available size</param>
        /// <param name="element">Target element the rule applies to</param>
        void ApplyRule(Size newSize, object element);
    }
}
