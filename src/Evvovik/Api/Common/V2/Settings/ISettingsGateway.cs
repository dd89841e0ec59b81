namespace Evvovik.Api.Common.V2.Settings
{
    public interface ISettingsGateway
    {
        /// <summary>
        /// TryLoad reads what Save stored under the same key and scope.
        /// </summary>
        T TryLoad<T>(string key, SettingsScope scope);

        void Save<T>(string key, T value, SettingsScope scope);
    }
}
