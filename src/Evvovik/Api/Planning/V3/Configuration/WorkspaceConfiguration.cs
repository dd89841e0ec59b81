/*
 * Declares a non-generic workspace configuration made of settable descriptive strings and delegate
 * slots. These slots receive the workspace view as a plain UIElement, plus optional nested session
 * persistence and toolbox configurations. Nothing here sets defaults, so any member left
 * unassigned stays null.
 */
namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using MediaModelTypes;
    using Runtime.AggregationContexts;
    using Runtime.Media;
    using Runtime.QueryService;

    /// <summary>
    ///     Non-generic base class to let the mechanism store/process this configuration class easier.
    /// </summary>
    public abstract class WorkspaceConfiguration
    {
        /// <summary>
        /// Protected internal means only this assembly or derived types can construct it. The
        /// setters are internal, so the members are filled inside the assembly.
        /// </summary>
        protected internal WorkspaceConfiguration() { }
        internal string LogicalTypeName { get; set; }
        internal string LogicalCategoryName { get; set; }
        internal string Title { get; set; }
        internal string WorkspaceIconResourceKey { get; set; }

        //API based members
        internal Func<IWorkspaceContext, UIElement> ViewFactory { get; set; }
        /// <summary>
        /// CanAddMedia, GetOpenInOrder and CalcMemCost take the query service and the media list.
        /// AddMedia instead takes a media factory and the workspace view.
        /// </summary>
        internal Func<IQueryService, IEnumerable<MediaInfo>, bool> CanAddMedia { get; set; }
        internal Action<IMediaFactory, UIElement, IEnumerable<MediaInfo>> AddMedia { get; set; }
        internal Func<IQueryService, IEnumerable<MediaInfo>, Int32> GetOpenInOrder { get; set; }
        /// <summary>
        /// The returned MemCostInfo carries both the load peak and the permanent cost as unsigned
        /// 64-bit byte counts.
        /// </summary>
        internal Func<IQueryService, IEnumerable<MediaInfo>, MemCostInfo> CalcMemCost { get; set; }

        //Send/Recieve support
        internal Action<IWorkspaceContext, UIElement> WorkspaceActivated { get; set; }
        internal Action<IWorkspaceContext, UIElement> WorkspaceDeactivated { get; set; }
        internal Action<IWorkspaceContext, UIElement> WorkspaceClosed { get; set; }
        /// <summary>
        /// A WorkspaceCloseResult with no objection message delegate means closing may proceed,
        /// because IsAllowedToClose tests that delegate for null.
        /// </summary>
        internal Func<IWorkspaceContext, UIElement, WorkspaceCloseResult> CanCloseWorkspace { get; set; }

        /// <summary>
        /// The DeprivedLock passed here holds a media guid that may differ from that media's
        /// current guid.
        /// </summary>
        internal Action<IWorkspaceContext, UIElement, DeprivedLock> LocksDeprivedCallback { get; set; }
        internal Func<IWorkspaceContext, UIElement, HelpInfo> ShowContextHelp { get; set; }

        //Session persistence support
        internal SessionPersistenceConfiguration SessionPersistenceConfiguration { get; set; }

        //Toolbox entries
        internal ToolboxConfiguration ToolboxConfiguration { get; set; }
    }
}
