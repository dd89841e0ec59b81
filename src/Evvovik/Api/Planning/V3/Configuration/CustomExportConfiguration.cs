namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Windows;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.AggregationContexts;
    using Runtime.QueryService;

    /// <summary>
    ///     A configuration object to configure the export of custom file formats.
    /// </summary>
    public sealed class CustomExportConfiguration
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Constructor for the custom export configuration class.
        /// </summary>
        /// <param name="heading">The heading string.</param>
        /// <param name="description">The description string.</param>
        /// <param name="toolTip">The tool tip for the export menu item.</param>
        /// <param name="exportIconResourceKey">The resource key for the export file type icon.</param>
        /// <param name="exportViewFactory">
        ///     The view factory for the export view.
        ///     Using the IView interface paired with the IExportContext via a Trinity pattern, the StartExport can be called to
        ///     modally show the (maybe modal) view to ask the user for export options.
        /// </param>
        /// <param name="getIsEnabled">
        ///     In case the given predicate yields a false value, the plugin is skipped from the export management
        ///     mechanism, hence the export it cannot be initiated by the user, anyhow.
        /// </param>
        /// <param name="showContextHelp">
        ///     Button for invoking the help (can be either an external link or a path to an offline help file).
        /// </param>
        public CustomExportConfiguration(string heading, string description, string toolTip, string exportIconResourceKey, Func<IExportContext, UIElement> exportViewFactory, Func<IQueryService, bool> getIsEnabled, Func<IExportContext, HelpInfo> showContextHelp = null)
        {
            // Every text shown in the export menu and the icon key must be non-blank, and both
            // delegates must be non-null; the help callback is the only optional argument.
            Assertion.NotNullOrWhiteSpace(heading, ()=>heading);
            Assertion.NotNullOrWhiteSpace(description, ()=>description);
            Assertion.NotNullOrWhiteSpace(toolTip, ()=>toolTip);
            Assertion.NotNullOrWhiteSpace(exportIconResourceKey, ()=>exportIconResourceKey);
            Assertion.NotNull(exportViewFactory, ()=>exportViewFactory);
            Assertion.NotNull(getIsEnabled, ()=>getIsEnabled);

            Heading = heading;
            Description = description;
            ToolTip = toolTip;
            ExportIconResourceKey = exportIconResourceKey;
            ExportViewFactory = exportViewFactory;
            GetIsEnabled = getIsEnabled;

            // A missing help callback is swapped for one that returns DontShowHelp, so callers
            // never need to check ShowContextHelp for null.
            if (showContextHelp == null)
            {
                ShowContextHelp = context => HelpInfo.DontShowHelp();
            }
            else
            {
                ShowContextHelp = showContextHelp;
            }
        }

        #endregion Constructors and Destructors

        #region Properties

        internal string Heading { get; private set; }

        internal string Description { get; private set; }

        internal string ToolTip { get; private set; }

        internal string ExportIconResourceKey { get; private set; }

        internal Func<IExportContext, UIElement> ExportViewFactory { get; private set; }
        internal Func<IQueryService, bool> GetIsEnabled { get; private set; }

        /// <summary>
        /// Derived from Heading, so two exports with the same heading get the same Name.
        /// </summary>
        internal string Name { get { return "Evvovik Planning API Custom Export - " + Heading; } }
        /// <summary>
        /// Unlike the other properties this one has an internal setter, so the host may replace the
        /// callback after construction.
        /// </summary>
        internal Func<IExportContext, HelpInfo> ShowContextHelp { get; set; }

        #endregion Properties
    }
}
