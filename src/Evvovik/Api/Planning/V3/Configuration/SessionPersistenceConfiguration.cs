namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Windows;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.AggregationContexts;

    /// <summary>
    ///     Non-generic base class to let the mechanism store/process this configuration class easier.
    /// </summary>
    public abstract class SessionPersistenceConfiguration
    {
        /// <summary>
        /// The typed subclass fills these with wrappers around the caller's delegates.
        /// </summary>
        protected internal SessionPersistenceConfiguration() { }
        internal Func<IWorkspaceContext, UIElement, bool> ShouldBeSaved { get; set; }
        internal Func<IWorkspaceContext, UIElement, Byte[]> SaveWorkspace { get; set; }
        internal Action<IWorkspaceContext, UIElement, Byte[]> RestoreWorkspace { get; set; }
    }

    /// <summary>
    ///     This configuration class is a strongly typed configuration class for the session persistence during Evvovik Planning
    ///     API workspace lifetime.
    /// </summary>
    /// <typeparam name="TWorkspaceView">The workspace view UI element. Must be UIElement derived.</typeparam>
    public sealed class SessionPersistenceConfiguration<TWorkspaceView> : SessionPersistenceConfiguration
        where TWorkspaceView : UIElement
    {
        /// <summary>
        ///     Constructor for the session persistence configuration class.
        /// </summary>
        /// <param name="shouldBeSaved">
        ///     If this predicate returns true, saveWorkspace is called otherwise not, thus saving memory and ultimately persistence
        ///     time.
        /// </param>
        /// <param name="saveWorkspace">
        ///     A delegate to write the necessary information to the byte[] before restore.
        ///     The byte[] will be persisted between two runs.
        /// </param>
        /// <param name="restoreWorkspace">
        ///     A delegate to read the necessary information from the byte[] after restore.
        ///     The byte[] will be preinit between two runs.
        /// </param>
        public SessionPersistenceConfiguration(Func<IWorkspaceContext, TWorkspaceView, bool> shouldBeSaved, Func<IWorkspaceContext, TWorkspaceView, Byte[]> saveWorkspace, Action<IWorkspaceContext, TWorkspaceView, Byte[]> restoreWorkspace)
        {
            // All three delegates are required, so there is no partial setup such as saving
            // without restoring.
            Assertion.NotNull(shouldBeSaved, ()=>shouldBeSaved);
            Assertion.NotNull(saveWorkspace, ()=>saveWorkspace);
            Assertion.NotNull(restoreWorkspace, ()=>restoreWorkspace);

            // The casts throw InvalidCastException if the host passes a view that is not a
            // TWorkspaceView.
            ShouldBeSaved = (context, workspace) => shouldBeSaved(context, (TWorkspaceView)workspace);

            SaveWorkspace = (context, workspace) =>
                saveWorkspace(context, (TWorkspaceView)workspace);

            // The buffer is passed along unchanged; this wrapper does no null or length checks on
            // it.
            RestoreWorkspace = (context, workspace, buffer) =>
                                restoreWorkspace(context, (TWorkspaceView)workspace, buffer);

        }
    }
}
