/*
 * Takes one registration callback per area from an extension and runs them later against the
 * concrete registrars. The Configure methods only store their callback, and a later call to the
 * same method replaces the earlier one. Initialize invokes the callbacks in a fixed order: media,
 * settings, shell, workspaces, then export. Any area with no callback is skipped. Export alone has
 * a follow-up step: after its callback, the buffered custom export plugins are handed to the
 * plugin factory.
 */
namespace Evvovik.Api.Planning.V3.Internal.Framework
{
    using System;
    using Evvovik.Api.Planning.V3.Internal.Export;
    using Evvovik.Api.Planning.V3.Internal.MediaManagement;
    using Evvovik.Api.Planning.V3.Internal.Other;
    using Evvovik.Api.Planning.V3.Internal.Settings;
    using Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Evvovik.Api.Planning.V3.Configuration;

    internal class FenterixExtensionHost : IFenterixExtensionHost
    {
        private readonly MediaRegistrar _mediaRegistrar;
        private readonly WorkspaceAndPhaseRegistrar _workspaceAndPhaseRegistrar;
        private readonly ShellRegistrar _shellRegistration;
        private readonly ExportRegistrar _exportRegistrar;
        private readonly SettingsRegistrar _settingsRegistrar;
        private readonly SettingsService _settingsService;

        /// <summary>
        /// Each callback stays null until its Configure method runs; Initialize skips null
        /// callbacks.
        /// </summary>
        private Action<IMediaRegistrar> _registerDescriptors;
        private Action<IWorkspaceAndPhaseRegistrar> _registerWorkspace;
        private Action<IShellRegistrar> _registerShell;
        private Action<IExportRegistrar> _registerExport;
        private Action<ISettingsRegistrar> _registerSettings;

        public FenterixExtensionHost(MediaRegistrar mediaRegistrar,
                                WorkspaceAndPhaseRegistrar workspaceAndPhaseRegistrar,
                                ShellRegistrar shellRegistration,
                                ExportRegistrar exportRegistrar,
                                SettingsRegistrar settingsRegistrar,
                                SettingsService settingsService)
        {
            _mediaRegistrar = mediaRegistrar;
            _workspaceAndPhaseRegistrar = workspaceAndPhaseRegistrar;
            _shellRegistration = shellRegistration;
            _exportRegistrar = exportRegistrar;
            _settingsRegistrar = settingsRegistrar;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Exposed as the runtime settings interface and usable before Initialize runs.
        /// </summary>
        public Runtime.Settings.ISettingsService SettingsService => _settingsService;

        public void ConfigureMedia(Action<IMediaRegistrar> registerMedia)
        {
            Assertion.NotNull(registerMedia, () => registerMedia);
            // Replaces any earlier callback, so only the last one passed is run.
            _registerDescriptors = registerMedia;
        }

        public void ConfigureWorkspaces(Action<IWorkspaceAndPhaseRegistrar> registerWorkspace)
        {
            Assertion.NotNull(registerWorkspace, () => registerWorkspace);
            _registerWorkspace = registerWorkspace;
        }

        public void ConfigureShell(Action<IShellRegistrar> registerShell)
        {
            Assertion.NotNull(registerShell, () => registerShell);
            _registerShell = registerShell;
        }

        public void ConfigureExport(Action<IExportRegistrar> registerExport)
        {
            Assertion.NotNull(registerExport, () => registerExport);
            _registerExport = registerExport;
        }

        public void ConfigureSettings(Action<ISettingsRegistrar> registerSettings)
        {
            Assertion.NotNull(registerSettings, () => registerSettings);
            _registerSettings = registerSettings;
        }

        /// <summary>
        /// Running this twice invokes every callback again; an export callback that registers image
        /// export would then throw, and custom plugins would be registered twice.
        /// </summary>
        internal void Initialize()
        {
            _registerDescriptors?.Invoke(_mediaRegistrar);
            _registerSettings?.Invoke(_settingsRegistrar);
            _registerShell?.Invoke(_shellRegistration);
            _registerWorkspace?.Invoke(_workspaceAndPhaseRegistrar);
            if (_registerExport != null)
            {
                _registerExport(_exportRegistrar);
                // Has to follow the callback, because RegisterCustomExport only buffers
                // configurations and this call is what registers them.
                _exportRegistrar.RegisterExportPlugins();
            }
        }
    }
}
