using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;

using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Notifications.Dto.V1.Configuration;

using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using ConfigurationStorageType = VelnoLin.Data.Notifications.Dto.V1.NotificationEnums.ConfigurationStorageType;
using ConfigurationChangedNotification = VelnoLin.Data.Notifications.Dto.V1.Configuration.ConfigurationChangedNotification;
using ConfigurationChangedEvent = VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedEvent;
using ConnectionState = VelnoLin.Business.Model.Contracts.Events.ConnectionState;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Manages the configuration for the fenterix station.
    /// </summary>
    public class FenterixCategorizedConfiguration : IFenterixCategorizedConfiguration, IDisposable
    {
        private readonly ILogger _logger;
        private readonly PathGenerator _pathGenerator;
        private readonly CategorizedConfigurationSerializer _serializer;
        private readonly IFenterixEventAggregator _eventAggregator;
        private bool _isDisposed;

        private readonly ICachingHelper<IVersionableConfiguration> _userConfigCache;
        private readonly ICachingHelper<IVersionableConfiguration> _stationConfigCache;
        private readonly ICachingHelper<IVersionableConfiguration> _globalConfigCache;
        private readonly Lazy<IChunkService> _chunkService;
        private readonly INotificationSendingManager _notificationSendingManager;

        private readonly SHA256 _sha256Hash;

        /// <summary>Constructor</summary>
        /// <param name="chunkService">Service to access configurations of different types on the disk.</param>
        /// <param name="loggerService">Logger service.</param>
        /// <param name="pathGenerator">Service to generate the path to use for loading / storing.</param>
        /// <param name="serializer">Sterializer for de_/serializing objects through json.</param>
        /// <param name="notificationManager">Notification manager to register notification types.</param>
        /// <param name="notificationSendingManager">Manager to send notifications.</param>
        /// <param name="userConfigCache">Caching helper for the user configuration.</param>
        /// <param name="stationConfigCache">Caching helper for the station configuration.</param>
        /// <param name="globalConfigCache">Caching helper for the global configuration.</param>
        /// <param name="eventAggregator">Event aggregator service.</param>
        public FenterixCategorizedConfiguration(Func<IChunkService> chunkService, ILoggerService loggerService,
            PathGenerator pathGenerator, CategorizedConfigurationSerializer serializer,
            INotificationManager notificationManager, INotificationSendingManager notificationSendingManager,
            ICachingHelper<IVersionableConfiguration> userConfigCache, ICachingHelper<IVersionableConfiguration> stationConfigCache,
            ICachingHelper<IVersionableConfiguration> globalConfigCache, IFenterixEventAggregator eventAggregator)
        {
            _sha256Hash = SHA256.Create();

            // The chunk service is created on first use, not in the constructor, so building this
            // object does not require storage access.
            _chunkService = new Lazy<IChunkService>(chunkService);
            
            _logger = loggerService.GetLogger(GetType());
            _pathGenerator = pathGenerator;
            _serializer = serializer;
            _eventAggregator = eventAggregator;

            _userConfigCache = userConfigCache;
            _stationConfigCache = stationConfigCache;
            _globalConfigCache = globalConfigCache;

            // The notification type is registered before any store can publish one. Without a
            // manager, nothing is registered and the null-conditional skips the call.
            notificationManager?.RegisterNotificationType(typeof(ConfigurationChangedNotification));
            _notificationSendingManager = notificationSendingManager;

#pragma warning disable CS0618 // Type or member is obsolete
            // The handler runs on the publishing thread, which may be the thread that finished a
            // store. It must be unsubscribed in Dispose.
            _eventAggregator?.GetEvent<ConfigurationChangedEvent>()
                .Subscribe(OnConfigChanged, FenterixThreadOption.PublisherThread, true);
            _eventAggregator?.GetEvent<ConnectionStateChangedEvent>().Subscribe(OnConnectionStateChanged);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Gets the global configuration based on the given configuration type.
        /// </summary>
        /// <typeparam name="T">Configuration type.</typeparam>
        /// <returns>Configuration.</returns>
        public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new()
        {
            // Grab the default config for our type to know the type identifier.
            T defaultConfig = new T();

            // Calculate config path.
            string configPath = _pathGenerator.GetGlobalPath(defaultConfig.TypeIdentifier);

            // Get cached object; retrieve over network if it is not cached.
            CacheGetResult<T> cachedConfigGetResult = _globalConfigCache.GetCacheItem<T>(configPath);
            if (cachedConfigGetResult.ContainsData)
                return cachedConfigGetResult.ResultValue;
            
            // Load over network
            object configObj = DoLoad(configPath, typeof(T));
            
            // Use the type default if no config has been found.
            if (configObj == null && GetRequiresSignatureAttribute(typeof(T)) == null)
                configObj = defaultConfig;

            // This cast also accepts null, which can come from a signature-requiring type with no
            // stored file.
            var config = (T) configObj;

            // The result is cached even when it is only the default instance, so later calls skip
            // storage until this entry is cleared.
            _globalConfigCache.SetCacheItem(configPath, config);
            return config;

        }

        /// <inheritdoc />
        public async Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            // Grab the default config for our type to know the type identifier.
            T defaultConfig = new T();

            // Calculate config path.
            string configPath = _pathGenerator.GetGlobalPath(defaultConfig.TypeIdentifier);

            // Get cached object; return if contained.
            CacheGetResult<T> cachedConfigGetResult = _globalConfigCache.GetCacheItem<T>(configPath);
            if (cachedConfigGetResult.ContainsData)
                return cachedConfigGetResult.ResultValue;

            // Load over network
            var configObj = await DoLoadAsync(configPath, typeof(T), cancellationToken).ConfigureAwait(false);

            // Use the type default if no config has been found.
            if (configObj == null && GetRequiresSignatureAttribute(typeof(T)) == null)
                configObj = defaultConfig;

            var config = (T) configObj;

            _globalConfigCache.SetCacheItem(configPath, config);
            return config;
        }

        /// <summary>
        /// Gets the global configuration based on the given configuration type.
        /// </summary>
        /// <param name="key">The key the requested configuration is stored under.</param>
        /// <returns>Stream containing a configuration stream.</returns>
        public Stream TryLoadGlobalConfigurationFor(string key)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetGlobalPath(key);

            if (_chunkService.Value.Exists(configPath))
                return _chunkService.Value.Load(configPath);
            
            return null;
        }

        /// <inheritdoc />
        public async Task<Stream> TryLoadGlobalConfigurationForAsync(string key, CancellationToken cancellationToken)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetGlobalPath(key);

            if (await _chunkService.Value.ExistsAsync(configPath, cancellationToken).ConfigureAwait(false))
                return await _chunkService.Value.LoadAsync(configPath, cancellationToken).ConfigureAwait(false);

            return null;
        }

        /// <summary>
        /// Gets the station specific configuration based on the given configuration type. 
        /// If there is no station specific version the global version will be returned.
        /// </summary>
        /// <typeparam name="T">Configuration type.</typeparam>
        /// <returns>Configuration.</returns>
        public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new()
        {
            var configInstance = new T();
            var typeIdentifier = configInstance.TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeIdentifier);

            T config;

            CacheGetResult<T> cachedConfigGetResult = _stationConfigCache.GetCacheItem<T>(configPath);
            if (cachedConfigGetResult.ContainsData)
            {
                // The station cache holds null on purpose, as a marker meaning "no station file
                // exists". A hit with a null value sends the call to the global level without
                // touching storage.
                if (cachedConfigGetResult.ResultValue != null)
                    return cachedConfigGetResult.ResultValue;

                return LoadGlobalConfigurationFor<T>();
            }
            else
            {
                // A null here means no file was found or the load failed. Either way the method
                // falls back to the global level.
                config = (T)DoLoad(configPath, typeof(T));
            }

            if (config != null)
            {
                _stationConfigCache.SetCacheItem(configPath, config);
            }
            else
            {
                config = LoadGlobalConfigurationFor<T>();

                // The null marker is cached only when the global fallback produced a value. If
                // nothing was found at all, nothing is cached and the next call reads storage
                // again.
                if (config != null)
                    _stationConfigCache.SetCacheItem<T>(configPath, null);
            }

            return config;
        }

        /// <inheritdoc />
        public async Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var configInstance = new T();
            var typeIdentifier = configInstance.TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeIdentifier);

            T config;

            CacheGetResult<T> cachedConfigGetResult = _stationConfigCache.GetCacheItem<T>(configPath);
            if (cachedConfigGetResult.ContainsData)
            {
                if (cachedConfigGetResult.ResultValue != null)
                    return cachedConfigGetResult.ResultValue;

                return await LoadGlobalConfigurationForAsync<T>(cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // A null here means no file was found or the load failed. Either way the method
                // falls back to the global level.
                config = (T)await DoLoadAsync(configPath, typeof(T), cancellationToken).ConfigureAwait(false);
            }

            if (config != null)
            {
                _stationConfigCache.SetCacheItem(configPath, config);
            }
            else
            {
                config = await LoadGlobalConfigurationForAsync<T>(cancellationToken).ConfigureAwait(false);

                if (config != null)
                    _stationConfigCache.SetCacheItem<T>(configPath, null);
            }

            return config;
        }

        /// <summary>
        /// Gets the station specific configuration stored under the given key.
        /// </summary>
        /// <param name="key">The key the requested configuration is stored under.</param>
        /// <returns>Stream containing a configuration stream.</returns>
        public Stream TryLoadStationSpecificConfigurationFor(string key)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetStationSpecificPath(key);

            if (_chunkService.Value.Exists(configPath))
                return _chunkService.Value.Load(configPath);

            return null;
        }
        
        /// <inheritdoc />
        public async Task<Stream> TryLoadStationSpecificConfigurationForAsync(string key, CancellationToken cancellationToken)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetStationSpecificPath(key);

            if (await _chunkService.Value.ExistsAsync(configPath, cancellationToken).ConfigureAwait(false))
                return await _chunkService.Value.LoadAsync(configPath, cancellationToken).ConfigureAwait(false);

            return null;
        }


        /// <summary>
        /// Gets the user specific configuration based on the given configuration type and user.
        /// If there is no user specific version the station specific version will be returned.
        /// </summary>
        /// <typeparam name="T">Configuration type.</typeparam>
        /// <param name="user">User who is logged in.</param>
        /// <returns>Configuration.</returns>
        public T LoadUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new()
        {
            // A null user gives a null result instead of the station or default config.
            if (user == null)
            {
                _logger.Warn(
                    "User specific configuration cannot be loaded, the given user is null! Is there a user marked as dentist still?");
                return null;
            }
                
            var configInstance = new T();
            var typeIdentifier = configInstance.TypeIdentifier;
            var configPath = _pathGenerator.GetUserSpecificPath(user, typeIdentifier);

            CacheGetResult<T> cachedConfigGetResult = _userConfigCache.GetCacheItem<T>(configPath);
            if (cachedConfigGetResult.ContainsData)
            {
                // A cached null means the user has no file of their own, so the lookup falls
                // through to the station level.
                if (cachedConfigGetResult.ResultValue != null)
                    return cachedConfigGetResult.ResultValue;

                return LoadStationSpecificConfigurationFor<T>();
            }

            T config = (T)DoLoad(configPath, typeof(T));

            if (config != null)
            {
                _userConfigCache.SetCacheItem(configPath, config);
            }
            else
            {
                config = LoadStationSpecificConfigurationFor<T>();

                // This caches the null marker, not the station value. The station value stays in
                // the station cache, so a station change is seen here without clearing the user
                // cache.
                if (config != null)
                    _userConfigCache.SetCacheItem<T>(configPath, null);
            }

            // A null result reaches the caller only for types marked with
            // RequiresSignatureAttribute. Every other type gets its default instance.
            if (config == null && GetRequiresSignatureAttribute(typeof(T)) == null)
                config = configInstance;
            return config;
        }
        
        /// <summary>
        /// Stores the config of the given type.
        /// </summary>
        /// <typeparam name="T">Type of the config.</typeparam>
        /// <param name="config">Config to save.</param>
        public void StoreGlobalConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new()
        {
            // A null config still needs a path, so the type identifier comes from a fresh default
            // instance of T.
            var typeId = config != null ? config.TypeIdentifier : new T().TypeIdentifier;
            var configPath = _pathGenerator.GetGlobalPath(typeId);
            // The hash is taken from the exact bytes that are written, so two configs that
            // serialize identically count as the same.
            var serializedConfig = _serializer.Serialize(config);
            var configHash = GenerateHash(serializedConfig);

            // The file write and the change notification happen only when the cache helper returns
            // true for this path, hash and config. An unchanged hash therefore costs no storage
            // write and sends no notification.
            if (_globalConfigCache.SetCacheItem(configPath, configHash, config))
            {
                DoStore(configPath, serializedConfig);
                SendNotification(typeId, ConfigurationStorageType.Global);
            }
        }

        /// <inheritdoc />
        public async Task StoreGlobalConfigurationForAsync<T>(T config, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var typeId = config != null ? config.TypeIdentifier : new T().TypeIdentifier;
            var configPath = _pathGenerator.GetGlobalPath(typeId);
            var serializedConfig = _serializer.Serialize(config);
            var configHash = GenerateHash(serializedConfig);

            if (_globalConfigCache.SetCacheItem(configPath, configHash, config))
            {
                await DoStoreAsync(configPath, serializedConfig, cancellationToken).ConfigureAwait(false);
                SendNotification(typeId, ConfigurationStorageType.Global);
            }
        }
        
        /// <summary>
        /// Stores the config of the given type.
        /// </summary>
        /// <param name="config">Config to save.</param>
        /// <param name="key">Key the config should be saved under.</param>
        public void StoreGlobalConfigurationFor(Stream config, string key)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetGlobalPath(key);

            // Every entry whose key starts with this path is dropped. Cached typed entries under
            // the same key would otherwise hide the raw stream saved below.
            _globalConfigCache.ClearAllCacheItemsStartingWith(configPath);

            _chunkService.Value.Save(configPath, config);
        }
        
        /// <summary>
        /// Stores the config of the given type as the station specific version of the config.
        /// </summary>
        /// <typeparam name="T">Type of the config.</typeparam>
        /// <param name="config">Config to save.</param>
        public void StoreStationSpecificConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeId);
            var serializedConfig = _serializer.Serialize(config);
            var configHash = GenerateHash(serializedConfig);

            if (_stationConfigCache.SetCacheItem(configPath,configHash, config))
            {
                DoStore(configPath, serializedConfig);

                //Notify others that configuration has changed.
                var typeIdentifier = config == null ? new T().TypeIdentifier : config.TypeIdentifier;
                // Station changes are announced only through the local event aggregator, not to
                // other stations. OnConfigChanged clears nothing for the Station location.
                _eventAggregator?.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedArgs(typeIdentifier, ConfigurationStorageLocation.Station, Environment.MachineName));
            }
        }

        /// <inheritdoc />
        public async Task StoreStationSpecificConfigurationAsync<T>(T config, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeId);
            var serializedConfig = _serializer.Serialize(config);
            var configHash = GenerateHash(serializedConfig);

            if (_stationConfigCache.SetCacheItem(configPath, configHash, config))
            {
                await DoStoreAsync(configPath, serializedConfig, cancellationToken).ConfigureAwait(false);

                //Notify others that configuration has changed.
                var typeIdentifier = config == null ? new T().TypeIdentifier : config.TypeIdentifier;
                _eventAggregator?.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedArgs(typeIdentifier, ConfigurationStorageLocation.Station, Environment.MachineName));
            }
        }
        
        /// <summary>
        /// Stores the config of the given type as the station specific version of the config.
        /// </summary>
        /// <param name="config">Config to save.</param>
        /// <param name="key">Key the config should be saved under.</param>
        public void StoreStationSpecificConfigurationFor(Stream config, string key)
        {
            // Calculate config path.
            string configPath = _pathGenerator.GetStationSpecificPath(key);

            // Every entry whose key starts with this path is dropped, so no earlier typed value is
            // served over the new stream.
            _stationConfigCache.ClearAllCacheItemsStartingWith(configPath);

            _chunkService.Value.Save(configPath, config);
        }

        /// <summary>
        /// Stores the config of the given type as the user specific version of the config.
        /// </summary>
        /// <typeparam name="T">Type of the config.</typeparam>
        /// <param name="config">Config to save.</param>
        /// <param name="user">User to save the config for.</param>
        public void StoreUserSpecificConfigurationFor<T>(T config, IUserModel user) where T : class, IVersionableConfiguration, new()
        {
            if (user == null)
            {
                // The warning is logged and the call returns without writing. The null user does
                // not cause an exception to be thrown.
                _logger.Warn(new FenterixInvalidArgumentException(
                        "User specific configuration cannot be stored, the given user is null! Is there a user marked as dentist still?"));
                return;
            }

            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetUserSpecificPath(user, typeId);
            var serializedConfig = _serializer.Serialize(config);
            var configHash = GenerateHash(serializedConfig);

            // A user-level store neither notifies other stations nor raises a local event.
            if (_userConfigCache.SetCacheItem(configPath, configHash, config))
            {
                DoStore(configPath, serializedConfig);
            }
        }

        /// <summary>
        /// Checks if a global configuration exists for the specific configuration data type.
        /// </summary>
        /// <typeparam name="T">The type of configuration to check for.</typeparam>
        /// <returns>A boolean to represent whether a global configuration exists for the type, specified by the generic interface.</returns>
        public bool ExistsGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetGlobalPath(typeId);
            return ExistsConfigurationFor<T>(configPath, _globalConfigCache);
        }

        /// <inheritdoc />
        public async Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetGlobalPath(typeId);
            return await ExistsConfigurationForAsync<T>(configPath, _globalConfigCache, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks if a station configuration exists for the specific configuration data type.
        /// </summary>
        /// <typeparam name="T">The type of configuration to check for.</typeparam>
        /// <returns>A boolean to represent whether a station configuration exists for the type, specified by the generic interface.</returns>
        public bool ExistsStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeId);
            return ExistsConfigurationFor<T>(configPath, _stationConfigCache);
        }
        
        /// <inheritdoc />
        public async Task<bool> ExistsStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetStationSpecificPath(typeId);
            return await ExistsConfigurationForAsync<T>(configPath, _stationConfigCache, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks if a user configuration exists for the specific configuration data type.
        /// </summary>
        /// <typeparam name="T">The type of configuration to check for.</typeparam>
        /// <param name="user">User to check if a configuration exists for.</param>
        /// <returns>A boolean to represent whether a user configuration exists for the type, specified by the generic interface.</returns>
        public bool ExistsUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetUserSpecificPath(user, typeId);
            return ExistsConfigurationFor<T>(configPath, _userConfigCache);
        }

        /// <inheritdoc />
        public async Task<bool> ExistsUserSpecificConfigurationForAsync<T>(IUserModel user, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            var typeId = new T().TypeIdentifier;
            var configPath = _pathGenerator.GetUserSpecificPath(user, typeId);
            return await ExistsConfigurationForAsync<T>(configPath, _userConfigCache, cancellationToken).ConfigureAwait(false);
        }

        #region Helper methods

        /// <summary>
        /// Generates a hash string value from an inputted byte array.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        protected string GenerateHash(byte[] bytes)
        {
            // Null bytes give a null hash rather than an exception.
            if (bytes == null)
                return null;

            // SHA-256 gives 32 bytes. Each byte becomes two lowercase hex digits, for example 10
            // becomes "0a", so the result is 64 characters.
            byte[] hash;
            lock (_sha256Hash)
                hash = _sha256Hash.ComputeHash(bytes);

            StringBuilder hashBuilder = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                hashBuilder.Append(hash[i].ToString("x2"));
            }

            return hashBuilder.ToString();
        }

        /// <summary>
        /// Stores serialized stream to a specific file path.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="bytes">Bytes to store.</param>
        protected void DoStore(string filePath, byte[] bytes)
        {
            _chunkService.Value.Save(filePath, bytes);
        }

        /// <inheritdoc />
        protected Task DoStoreAsync(string filePath, byte[] bytes, CancellationToken cancellationToken)
        {
            return _chunkService.Value.Save_Async(filePath, bytes);
        }

        /// <summary>
        /// Determines how to handle configuration change announcements, based on the connection state information.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected void OnConnectionStateChanged(ConnectionStateChangedEventArgument eventArgs)
        {
            // A newly established database connection may mean storage changed while it was down,
            // so all three caches are emptied and reloaded on demand.
            if (eventArgs.ConnectionType == ConnectionType.DbPersistence &&
                eventArgs.ConnectionState == ConnectionState.Connected)
                ClearAllCaches();
        }

        protected void ClearAllCaches()
        {
            _userConfigCache?.ClearCache();

            _stationConfigCache?.ClearCache();

            _globalConfigCache?.ClearCache();
        }

        private void OnConfigChanged(ConfigurationChangedArgs eventArgs)
        {
            // Only Global changes clear cached entries here. Every cached key that contains the
            // type identifier is removed, whatever its level.
            if (eventArgs.ConfigurationStorageType == ConfigurationStorageLocation.Global)
                _globalConfigCache.ClearAllCacheItemsContaining(eventArgs.ConfigurationType);

            //We also need to reload the config since managers don't seem to do that as we expect them to.
            if (eventArgs.ConfigurationType == "HipaaConfiguration")
            {
                // This reload refills the global cache and hands the fresh value to listeners of
                // the dedicated Hipaa event.
                var hipaaConfig = LoadGlobalConfigurationFor<HipaaConfiguration>();
                _eventAggregator
                    .GetEvent<HipaaConfigurationChangedEvent>()
                    .Publish(new HipaaConfigurationChangedEventArgs(hipaaConfig));
            }
            if (eventArgs.ConfigurationType == "SiteConfigurationModel")
            {
                // The original event arguments are passed on unchanged.
                _eventAggregator.GetEvent<SiteConfigurationChangedEvent>().Publish(eventArgs);
            }
        }

        /// <summary>
        /// Loads the file from the given path.
        /// </summary>
        /// <param name="file">File to load.</param>
        /// <param name="type">Type of config to deserialize from file.</param>
        /// <returns>Deserialized config.</returns>
        private object DoLoad(string file, Type type)
        {
            byte[] deserializedBytes = null;

            try
            {
                // TryLoad may return null for a missing file. That case is treated as "no config"
                // and does not throw.
                var storedBytes = _chunkService.Value.TryLoad(file);
                using (Stream fileStream = storedBytes == null ? null : new MemoryStream(storedBytes))
                {
                    if (fileStream == null)
                        return null;

                    deserializedBytes = fileStream.ReadAllBytes();

                    return _serializer.Deserialize(deserializedBytes, type);
                }
            }
            catch (Exception e)
            {
                // Any failure, in reading or in deserializing, is logged and turned into null.
                // Callers then fall back as if no file existed.
                _logger.Warn($"{nameof(FenterixCategorizedConfiguration)}::{nameof(DoLoad)} catchall was triggered", e);
                return null;
            }
        }

        private async Task<object> DoLoadAsync(string file, Type type, CancellationToken cancellationToken)
        {
            byte[] deserializedBytes = null;

            try
            {
                using (Stream fileStream = await _chunkService.Value.TryLoadAsync(file, cancellationToken).ConfigureAwait(false))
                    deserializedBytes = fileStream?.ReadAllBytes();

                return _serializer.Deserialize(deserializedBytes, type);
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into null, which callers treat as "not found".
                _logger.Warn($"{nameof(FenterixCategorizedConfiguration)}::{nameof(DoLoad)} catchall was triggered", e);
                return null;
            }
        }
        
        /// <summary>
        /// Sends a notification to everyone --> update information might have changed.
        /// </summary>
        /// <param name="typeIdentifier">TypeIdentifier that has been changed.</param>
        /// <param name="storageLocation">Storage location of the configuration.</param>
        private async void SendNotification(string typeIdentifier, ConfigurationStorageType storageLocation)
        {
            try
            {
                //Send a notification --> change to the updated version might have been made!
                using (var _ = new NotificationScope(NotificationScopeSelection.RootOnly, typeof(ConfigurationChangedNotification)))
                {
                    // The remote notification is restricted to the root scope for this notification
                    // type. It is awaited before the local event is raised.
                    await _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(new ConfigurationChangedNotification(typeIdentifier, storageLocation, Environment.MachineName))).ConfigureAwait(false);
                }

                //Also send local notification for responsiveness.
                _eventAggregator?.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedArgs(typeIdentifier, ConvertStorageType(storageLocation), Environment.MachineName));
            }
            catch (Exception e)
            {
                _logger.Warn($"{nameof(FenterixCategorizedConfiguration)}::{nameof(SendNotification)} failed", e);
            }
        }

        private ConfigurationStorageLocation ConvertStorageType(ConfigurationStorageType type)
        {
            switch (type)
            {
                case ConfigurationStorageType.Global:
                    return ConfigurationStorageLocation.Global;
                case ConfigurationStorageType.Station:
                    return ConfigurationStorageLocation.Station;
                case ConfigurationStorageType.User:
                    return ConfigurationStorageLocation.User;
                case ConfigurationStorageType.Other:
                    return ConfigurationStorageLocation.Other;
                default:
                    // Any value outside the four known storage types throws, so a new enum member
                    // needs a case here.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #region Disposable support

        private void Dispose(bool isDisposing)
        {
            // A repeated Dispose does nothing.
            if (_isDisposed)
                return;

            _logger?.Debug("Dispose FenterixCategorizedConfiguration");

            // The unsubscribe calls here mirror the subscriptions made in the constructor.
            _eventAggregator?.GetEvent<ConfigurationChangedEvent>().Unsubscribe(OnConfigChanged);
            _eventAggregator?.GetEvent<ConnectionStateChangedEvent>()
                .Unsubscribe(OnConnectionStateChanged);

            _isDisposed = true;
        }

        #region IDispose

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this); 
        } 

        #endregion // IDispose 

        #endregion // Disposable support

        #endregion // Helper methods

        /// <summary>
        /// Inspects the config type for the <see cref="RequiresSignatureAttribute"/> position attribute.
        /// </summary>
        RequiresSignatureAttribute GetRequiresSignatureAttribute(Type configType) => 
            Attribute.GetCustomAttribute(configType, typeof(RequiresSignatureAttribute)) as RequiresSignatureAttribute;

        private async Task<bool> ExistsConfigurationForAsync<T>(string path, ICachingHelper<IVersionableConfiguration> cache, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new()
        {
            // Get cached object; return if contained.
            var cachedConfigGetResult = cache.GetCacheItem<T>(path);
            // A cached null marker answers "does not exist" without a storage call. The global
            // cache may hold a default instance, so global checks always ask the chunk service.
            if (cachedConfigGetResult.ContainsData && cache != _globalConfigCache)
            {
                if (cachedConfigGetResult.ResultValue == null)
                    return false;

                return true;
            }

            return await _chunkService.Value.ExistsAsync(path, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks if a configuration for a specific path and with a specific cache exists.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        private bool ExistsConfigurationFor<T>(string path, ICachingHelper<IVersionableConfiguration> cache) where T : class, IVersionableConfiguration, new()
        {
            var cachedConfigGetResult = cache.GetCacheItem<T>(path);
            // A cached null marker answers "does not exist" without a storage call. A cached value
            // answers "exists". Only a cache miss, or any global check, asks the chunk service,
            // since the global cache may hold a default instance.
            if (cachedConfigGetResult.ContainsData && cache != _globalConfigCache)
            {
                if (cachedConfigGetResult.ResultValue == null)
                    return false;

                return true;
            }

            return _chunkService.Value.Exists(path);
        }
    }
}
