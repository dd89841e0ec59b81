namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// Marks the configurable settings that a settings provider hands out.
    /// </summary>
    public interface ISettings
    {
    }
}
