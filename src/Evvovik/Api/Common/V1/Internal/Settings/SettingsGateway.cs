/*
 * Loads and saves typed settings by key in the global scope or the station-specific scope of the
 * categorized configuration, turning values into bytes with the serializer. TryLoad and Save
 * choose the store by scope and throw ArgumentOutOfRangeException for any other scope value.
 * Serialize and Deserialize wrap the byte conversion in streams.
 */
using System;
using System.IO;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.Common.V1.Settings;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    internal class SettingsGateway : ISettingsGateway
    {
        private readonly IFenterixCategorizedConfiguration _fenterixCategorizedConfiguration;
        private readonly CategorizedConfigurationSerializer _serializer;

        public SettingsGateway(IFenterixCategorizedConfiguration fenterixCategorizedConfiguration, CategorizedConfigurationSerializer serializer)
        {
            _fenterixCategorizedConfiguration = fenterixCategorizedConfiguration;
            _serializer = serializer;
        }

        public T TryLoad<T>(string key, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Global:
                    return Deserialize<T>(_fenterixCategorizedConfiguration.TryLoadGlobalConfigurationFor(key));
                case SettingsScope.Station:
                    return Deserialize<T>(_fenterixCategorizedConfiguration.TryLoadStationSpecificConfigurationFor(key));
                default:
                    throw new ArgumentOutOfRangeException("scope");
            }
        }

        public void Save<T>(string key, T value, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Global:
                    _fenterixCategorizedConfiguration.StoreGlobalConfigurationFor(Serialize(value), key);
                    return;
                case SettingsScope.Station:
                    _fenterixCategorizedConfiguration.StoreStationSpecificConfigurationFor(Serialize(value), key);
                    return;
                default:
                    throw new ArgumentOutOfRangeException("scope");
            }
        }

        private Stream Serialize(object value)
        {
            return new MemoryStream(_serializer.Serialize(value));
        }

        private T Deserialize<T>(Stream stream)
        {
            // When the configuration returns no stream, the result is default(T). A missing int
            // setting therefore reads as 0 and a missing object as null, the same as a stored 0 or
            // null.
            if (stream == null)
            {
                return default(T);
            }
            else
            {
                // The bytes are deserialized for the requested type and the result is cast to T.
                return (T)_serializer.Deserialize(stream.ToArray(), typeof(T));
            }
        }
    }
}
