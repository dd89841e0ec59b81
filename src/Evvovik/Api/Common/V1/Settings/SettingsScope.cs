namespace Evvovik.Api.Common.V1.Settings
{
    public enum SettingsScope
    {
        /// <summary>
        /// All stations
        /// </summary>
        Global,

        /// <summary>
        /// Only the current station, as opposed to Global.
        /// </summary>
        Station
    }
}
