// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// View with interop elements that must be shown or hidden separately from the WPF tree.
    /// </summary>
    public interface IInteropView
    {
        /// <summary>
        /// Call as the counterpart of HideInteropElements when the view becomes visible again.
        /// </summary>
        void ViewInteropElements();
        /// <summary>
        /// Hides the interop elements, for example while other content covers the view.
        /// </summary>
        void HideInteropElements();
    }
}
