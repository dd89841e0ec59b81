/*
 * Declares configuration persistence at three scopes: global, station-specific and per user. Typed
 * members work on reference types that have a public parameterless constructor and implement
 * IVersionableConfiguration. Keyed members pass raw streams under a string key instead. Global and
 * station scopes both offer typed load, store and existence checks, plus stream load and stream
 * store. The user scope takes an IUserModel and has only sync load and store, with sync and async
 * existence checks.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.UserManagement.Contracts;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Model.Contracts.Configuration
{
    public interface IFenterixCategorizedConfiguration
    {
        /// <summary>
        /// Under these constraints T must be a class with a public parameterless constructor, and
        /// every T exposes its own TypeIdentifier.
        /// </summary>
        T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new();
        Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new();

        /// <summary>
        /// The stream overloads address configuration by an explicit string key instead of by a
        /// type parameter.
        /// </summary>
        Stream TryLoadGlobalConfigurationFor(string key);
        Task<Stream> TryLoadGlobalConfigurationForAsync(string key, CancellationToken cancellationToken = default);

        T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new();
        Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new();

        Stream TryLoadStationSpecificConfigurationFor(string key);
        Task<Stream> TryLoadStationSpecificConfigurationForAsync(string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// The user scope needs the IUserModel to select whose settings apply. It has no async load
        /// or store and no stream overloads.
        /// </summary>
        T LoadUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new();

        void StoreGlobalConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new();
        Task StoreGlobalConfigurationForAsync<T>(T config, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new();

        /// <summary>
        /// Stores raw stream content under the key. Neither scope has an async stream store.
        /// </summary>
        void StoreGlobalConfigurationFor(Stream config, string key);

        void StoreStationSpecificConfigurationFor<T>(T config) where T : class, IVersionableConfiguration, new();
        Task StoreStationSpecificConfigurationAsync<T>(T config, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration, new();

        void StoreStationSpecificConfigurationFor(Stream config, string key);

        void StoreUserSpecificConfigurationFor<T>(T config, IUserModel user) where T : class, IVersionableConfiguration, new();

        bool ExistsGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration, new();
        /// <summary>
        /// Unlike the async load and store members, the async existence checks require a
        /// cancellation token and give it no default.
        /// </summary>
        Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new();

        bool ExistsStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration, new();
        Task<bool> ExistsStationSpecificConfigurationForAsync<T>(CancellationToken cancellation)where T : class, IVersionableConfiguration, new();

        bool ExistsUserSpecificConfigurationFor<T>(IUserModel user) where T : class, IVersionableConfiguration, new();
        Task<bool> ExistsUserSpecificConfigurationForAsync<T>(IUserModel user, CancellationToken cancellationToken) where T : class, IVersionableConfiguration, new();
    }
}
