namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <remarks/>
    public class ConfigurationChangedEvent : FenterixEvent<object>
    {
    }
}
