/*
 * Describes a view for layout with a unique Id, a context category and a display description. It
 * can forward context-help registration to an optional help manager.
 */
using System;
using VelnoLin.Tools.Context;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class LayoutableView
    {
        readonly IHelpManager _helpManager;

        public LayoutableView(object view, ContextCategory category, string description = null)
        {
            Id = Guid.NewGuid();
            View = view;
            Category = category;
            // Only null triggers a fallback, so an explicit description is kept even when it is
            // empty. Otherwise the view's full type name is used, e.g.
            // "System.Windows.Controls.Grid", or a resource text when the view is null.
            Description = description ?? (view != null ? view.GetType().FullName : BasicResources.NotAvailable);
        }

        public LayoutableView(object view, ContextCategory category, IHelpManager helpManager, string description = null) : this(view, category, description)
        {
            _helpManager = helpManager;
        }

        public Guid Id { get; private set; }

        public object View { get; private set; }

        public ContextCategory Category { get; private set; }

        public string Description { get; private set; }

        public void RegisterContextHelp(string helpfile, string localizedTitle, string parameterFormat = "", string onlineHelpUri = "")
        {
            // Without a help manager, as after the first constructor, registration does nothing.
            _helpManager?.RegisterContextHelp(this, helpfile, localizedTitle, parameterFormat, onlineHelpUri);
        }
    }
}
