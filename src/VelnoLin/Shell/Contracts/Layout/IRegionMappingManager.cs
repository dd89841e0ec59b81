using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using VelnoLin.Tools.Context;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Interface for files that manage region mapping
    /// </summary>
    public interface IRegionMappingManager
    {
        /// <summary>
        /// Register a region with a content control.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="contentControl">The content control.</param>
        void Register(IRegion region, FrameworkElement contentControl);

        /// <summary>
        /// Unregister a region &lt;=&gt; contentcontrol mapping
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="contentControl">The content control.</param>
        void Unregister(IRegion region, FrameworkElement contentControl);

        /// <summary>
        /// Gets the region control.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <returns></returns>
        FrameworkElement GetRegionControl(IRegion region);

        /// <summary>
        /// Gets the region control for a specific context.
        /// </summary>
        /// <param name="contextCategory">Category of the context.</param>
        /// <returns></returns>
        FrameworkElement GetRegionControlForContext(ContextCategory contextCategory);

        /// <summary>
        /// Gets the region mappings of the RegionMappingManager.
        /// </summary>
        /// <returns>Read only dictionary wich contains all mappings</returns>
        Dictionary<ContextCategory, IRegionMapping> GetRegionMappings();

        /// <summary>
        /// Updates all managed IInteropViews
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="isUnregister">if set to <c>true</c> [is unregister].</param>
        void UpdateIInterOpViews(LayoutableView view, bool isUnregister = false);

        /// <summary>
        /// Gets the region with given category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        IRegion GetRegion(ContextCategory category);

        /// <summary>
        /// True while the managed regions contain modal content.
        /// </summary>
        bool HasModalContent { get; }
    }
}
