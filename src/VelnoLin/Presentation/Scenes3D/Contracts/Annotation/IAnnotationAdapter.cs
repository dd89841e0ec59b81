using System;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation
{
    /// <summary>
    /// Contract - Interface for all annotation style related functions.
    /// </summary>
    public interface IAnnotationAdapter
    {
        /// <summary>
        /// Sets the visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        void SetVisibility(Boolean visibility);

        /// <summary>
        /// Sets the selected.
        /// </summary>
        /// <param name="isSelected">if set to <c>true</c> the style is highlighted.</param>
        void SetSelected(Boolean isSelected);

        /// <summary>
        /// Deactivates the style.
        /// </summary>
        void Deactivate();
    }
}
