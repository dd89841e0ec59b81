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
        Server
    }
}
