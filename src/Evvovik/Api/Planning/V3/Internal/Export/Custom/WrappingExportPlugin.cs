/*
 * Wraps a CustomExportConfiguration as an export plugin. Initialize must run before any other
 * member, because it stores the configuration, prepares a lazily built view and registers context
 * help. ShowExport builds that view on first use, fills it from the configuration's factory and
 * registers it with the layout manager. Refresh sets IsEnabled from the configuration's predicate,
 * which raises PropertyChanged.
 */
namespace Evvovik.Api.Planning.V3.Internal.Export.Custom
{
    using System;
    using System.ComponentModel;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Contracts.Export;
    using VelnoLin.Tools.Context;
    using Evvovik.Api.Planning.V3.Configuration;
    using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
    using Evvovik.Api.Planning.V3.Runtime.QueryService;
    using VelnoLin.Shell.Contracts.Help;

    internal class WrappingExportPlugin : IExportPlugin, INotifyPropertyChanged
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IExportContext _exportContext;
        private readonly IQueryService _queryService;
        private readonly IHelpManager _helpManager;
        private Lazy<LayoutableView> _lazyView;
        private CustomExportConfiguration _customExportConfiguration;
        private bool _isEnabled;

        public WrappingExportPlugin(ILayoutManager layoutManager, IExportContext exportContext, IQueryService queryService, IHelpManager helpManager)
        {
            _layoutManager = layoutManager;
            _exportContext = exportContext;
            _queryService = queryService;
            _helpManager = helpManager;
        }

        internal void Initialize(CustomExportConfiguration customExportConfiguration)
        {
            _customExportConfiguration = customExportConfiguration;
            // The same GUID string goes to the view and to the help registration, which is what
            // links the view to its help entry.
            var linkBetweenViewAndHelp = Guid.NewGuid().ToString("D");
            // View creation is deferred until ShowExport first reads Value; later calls reuse the
            // same view.
            _lazyView = new Lazy<LayoutableView>(() =>
                {
                    return _layoutManager.CreateLayoutableView<WrappingExportView, WrappingExportViewModel, WrappingExportPlugin>(ContextCategory.ImageAnalysis, this, linkBetweenViewAndHelp);
                });

            _helpManager.RegisterContextHelp(linkBetweenViewAndHelp, () =>
                {
                    // The help file name is computed each time the callback runs, not once at
                    // registration.
                    return customExportConfiguration.ShowContextHelp.Invoke(_exportContext).HelpFileName;
                }, "DynamicHelp", string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ShowExport()
        {
            var view = _lazyView.Value;
            ((WrappingExportView)view.View).Content = _customExportConfiguration.ExportViewFactory.Invoke(_exportContext);
            _layoutManager.TryRegisterView(view);
        }

        public void Refresh()
        {
            // Throws NullReferenceException if Initialize has not run, since the configuration is
            // still null.
            IsEnabled = _customExportConfiguration.GetIsEnabled.Invoke(_queryService);
        }

        public void CancelExport()
        {
        }

        public string Name => _customExportConfiguration.Name;
        public string Heading => _customExportConfiguration.Heading;
        public string Description => _customExportConfiguration.Description;
        /// <summary>
        /// A new Uri is built on each read; the key must parse as an absolute URI or this throws
        /// UriFormatException.
        /// </summary>
        public Uri ExportIcon => new Uri(_customExportConfiguration.ExportIconResourceKey);
        public string ToolTip => _customExportConfiguration.ToolTip;

        public bool IsEnabled
        {
            get => _isEnabled;

            set
            {
                _isEnabled = value;
                // Raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
    }
}
