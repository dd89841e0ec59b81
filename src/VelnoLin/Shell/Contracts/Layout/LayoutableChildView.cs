using VelnoLin.Tools.Context;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    ///     Represents any kind of views, which are more specific than a region.
    /// </summary>
    public class LayoutableChildView : LayoutableView
    {
        /// <summary>
        /// A registered view nested under a parent view, such as a control inside a region view.
        /// </summary>
        public LayoutableChildView(object view, ContextCategory category, LayoutableView parent)
            : base(view, category)
        {
            Parent = parent;
        }

        public LayoutableView Parent { get; private set; }
    }
}
