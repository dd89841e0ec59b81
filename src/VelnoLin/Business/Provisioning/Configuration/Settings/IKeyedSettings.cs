namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// KeyedSettings interface.
    /// </summary>
    /// <seealso cref="ISettings" />
    public interface IKeyedSettings : ISettings
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        string Key { get; set; }
    }
}
