using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts.FenterixRestRole;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// The client's role and its bootstrapper configurations. The settings' role (serviceConsumer FenterixRestRole)
    /// names the machine: a client of a server works with it over REST and WCF (ClientServer); on the server's own
    /// machine the client runs the server's data layer in-process (Standalone).
    /// </summary>
    public static class ClientMappings
    {
        public static RestRole Role => RestRoleProvider.Role == FenterixRestRoles.Client ? RestRole.ClientServer : RestRole.Standalone;

        /// <summary>
        /// The user's language as the settings' language page stored it (the LCID under the user's Localize key), taken
        /// by the program before its shell and resources are made; the page then shows it as the current UI culture.
        /// </summary>
        public static void ApplyUserLanguage()
        {
            if (Registry.GetValue(Evvovik.Sidexis.Business.Common.Contracts.Constants.USER_SOFTWARE_LOCALIZATION_KEY, "LCID", null) is int lcid)
            {
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(lcid);
            }
        }

        public static ModuleExecutionContext GetExecutionContext(RestRole role) =>
            role == RestRole.ClientServer ? ModuleExecutionContext.Client : ModuleExecutionContext.Standalone;

        /// <summary>
        /// The contexts of the API's client facade stubs: V3's (Client), V1's (GuiApp), V2's (XrayStandalone) and the
        /// Planning V3 extension host's (IoCFacadeConsumer), which hands its client modules' about entries to the shell.
        /// </summary>
        private static readonly ModuleExecutionContext[] ApiClientContexts = { ModuleExecutionContext.Client, ModuleExecutionContext.GuiApp, ModuleExecutionContext.XrayStandalone, ModuleExecutionContext.IoCFacadeConsumer };

        /// <summary>
        /// The configurations of the role and of the shell layer, then the client's own with the program's arguments.
        /// Beside the API configuration, which loads the facade stubs of the program's context, the stubs of the API's
        /// other client contexts load, before the modules' stages run (V1's and V2's register their plug-ins for one).
        /// </summary>
        public static IList<IFenterixBootstrapperConfiguration> GetMappings(RestRole role, IEnumerable<string> commandLine)
        {
            var mappings = new BootstrapperConfigurationFactory().GetMappings(new ClientRoleRequirement(role), new ShellLayerRequirement())
                .Append(new ClientConfiguration(role, commandLine))
                .ToList();
            mappings.Insert(mappings.FindIndex(mapping => mapping is BootstrapperApiConfiguration) + 1,
                new BootstrapperOtherContextsApiConfiguration(ApiClientContexts.Where(context => context != GetExecutionContext(role)).ToArray()));
            return mappings;
        }
    }
}
