internal class Module1
{
    internal static void Initialize()
    {
        // Start-up initialisation runs here, separate from launching the main window.
        StartupRuntime.Loader.Initialize();
    }

    internal static void hw()
    {
        ApplicationRuntime.Launcher.Run();
    }
}
