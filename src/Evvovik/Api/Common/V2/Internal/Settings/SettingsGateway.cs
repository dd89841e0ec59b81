/*
 * Stores and loads typed settings values through the categorized configuration store, in one of
 * two scopes. Save serializes a value to bytes, wraps them in a memory stream and hands the stream
 * to the global or station-specific store. TryLoad reads from the matching store and turns the
 * stream back into T. Any scope other than Global or Station throws ArgumentOutOfRangeException.
 */
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Api.Common.V2.Settings;
using System;
using System.IO;
using VelnoLin.Tools.Extensions.Services;

namespace Evvovik.Api.Common.V2.Internal.Settings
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

        /// <summary>
        /// A missing entry comes back as a null stream, which Deserialize maps to default(T): null
        /// for reference types, and zero or false for value types.
        /// </summary>
        public T TryLoad<T>(string key, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Global:
                    return Deserialize<T>(_fenterixCategorizedConfiguration.TryLoadGlobalConfigurationFor(key));
                case SettingsScope.Station:
                    return Deserialize<T>(_fenterixCategorizedConfiguration.TryLoadStationSpecificConfigurationFor(key));
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope));
            }
        }

        public void Save<T>(string key, T value, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Global:
                    _fenterixCategorizedConfiguration.StoreGlobalConfigurationFor(Serialize(value), key);
                    break;
                case SettingsScope.Station:
                    _fenterixCategorizedConfiguration.StoreStationSpecificConfigurationFor(Serialize(value), key);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope));
            }
        }

        /// <summary>
        /// The serializer's byte array becomes the whole content of a new stream on each save.
        /// </summary>
        private Stream Serialize(object value)
        {
            return new MemoryStream(_serializer.Serialize(value));
        }

        private T Deserialize<T>(Stream stream)
        {

            if(stream == null)
                return default(T);
            // The stream's bytes are passed together with typeof(T) so the serializer knows the
            // target type. The cast fails if the serializer returns something that is not a T.
            return (T)_serializer.Deserialize(stream.ToArray(), typeof(T));
        }
    }
}
