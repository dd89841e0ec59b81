namespace VelnoLin.Tools.Extensions.Modularity
{
    using System;

    /// <summary>
    /// The enum is Serializable so the execution context can cross serialization boundaries.
    /// </summary>
    [Serializable]
    public enum ModuleExecutionContext
    {
        Client,
        Standalone,
        Server,

        // The contexts below name a program (or the facade stubs that one program loads, see
        // FenterixFacadeContextAttribute) rather than a role of the main client or server.
        NonVisual,
        ClientOnly,
        ServerOnly,
        ServerAction,
        AppServer,
        AppServices,
        AxeosServer,
        EvvovikUiApi,
        EvvovikUiClient,
        GuiApp,
        SideSwipeLoader,
        MainEntryPoint,
        WorkServiceTask,
        XrayEmbedded,
        XrayStandalone,
        IoCFacadeConsumer,
        PowershellExecution
    }
}
