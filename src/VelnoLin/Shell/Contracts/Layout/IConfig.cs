// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Interface for all configs.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Identifies the config; settable so it can be assigned after creation.
        /// </summary>
        string Id { get; set; }
    }
}
