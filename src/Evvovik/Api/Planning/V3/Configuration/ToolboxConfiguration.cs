namespace Evvovik.Api.Planning.V3.Configuration
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using System;
    using System.Windows;

    /// <summary>
    ///     Non-generic base class to let the mechanism store/process this configuration class easier.
    /// </summary>
    public abstract class ToolboxConfiguration
    {
        /// <summary>
        /// The generic subclass sets both properties; ViewFactory receives the workspace view as a
        /// plain UIElement.
        /// </summary>
        protected internal ToolboxConfiguration() { }
        internal Func<UIElement, UIElement> ViewFactory { get; set; }
        internal String Title { get; set; }
    }

    /// <summary>
    ///     This configuration class is a strongly typed configuration class for the Evvovik Planning API toolbox menu entries.
    /// </summary>
    /// <typeparam name="TWorkspaceView">The workspace view UI element. Must be UIElement derived and the parent of the view factory object.</typeparam>
    public sealed class ToolboxConfiguration<TWorkspaceView> : ToolboxConfiguration where TWorkspaceView : UIElement
    {
        /// <summary>
        /// Constructor for the toolbox configuration class.
        /// </summary>
        /// <param name="title">The title for the toolbox menu.</param>
        /// <param name="viewFactory">The view factory for the tool box item.</param>
        public ToolboxConfiguration(string title, Func<TWorkspaceView, UIElement> viewFactory)
        {
            // The title must be non-blank and the factory non-null.
            Assertion.NotNullOrWhiteSpace(title, () => title);
            Assertion.NotNull(viewFactory, () => viewFactory);

            Title = title;
            // The argument is cast to TWorkspaceView, so the host has to pass the workspace view
            // of the matching type or the cast throws.
            ViewFactory = workspaceView => viewFactory((TWorkspaceView) workspaceView);
        }
    }
}
