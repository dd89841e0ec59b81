using System;
using System.IO;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
    /// <summary>
    /// Resolves where test artefacts live: the share, or the root folder when the share is on this
    /// machine.
    /// </summary>
    public class FileServerTestArtefactModel
    {
        #region Fields
        private FileServerSettings? _fileServerSettings;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="FileServerKey"/> that uniquely identifies
        /// the settings this model is created for.
        /// </summary>
        /// <value>The key.</value>
        public FileServerKey? Key { get; private set; }

        /// <summary>
        /// Gets the local <see cref="LocalPathName"/> to the root folder
        /// for remote drive access.
        /// </summary>
        public LocalPathName? RootFolder { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is local host share.
        /// </summary>
        /// <value><c>true</c> if this instance is local host share; otherwise, <c>false</c>.</value>
        public bool IsOnLocalHost => Share.IsOnLocalHost;

        /// <summary>
        /// Gets the share name or path.
        /// </summary>
        public UncName? Share { get; private set; }
        #endregion

        #region Creation
        /// <summary>
        /// Creates a model instance based on a default file server settings.
        /// </summary>
        public static T CreateDefault<T>(Location location) where T : FileServerTestArtefactModel, new()
        {
            // Settings must be assigned before Initialize runs, because Initialize reads them; a
            // derived type's constructor sees them still null.
            var model = new T();
            model._fileServerSettings = FileServerSettings
                .Get(FileServerSettingsKey.CreateDefault(location));
            model.Initialize();
            return model;
        }

        /// <summary>
        /// Creates a model instance based on an named file server settings.
        /// </summary>
        public static T CreateNamed<T>(string name, Location location) where T : FileServerTestArtefactModel, new()
        {
            // Only named lookups are checked here; the default lookup needs no name.
            Assertion.NotNullOrWhiteSpace(name, () => name);
            var model = new T();
            model._fileServerSettings = FileServerSettings
                .Get(FileServerSettingsKey.CreateNamed(name, location));
            model.Initialize();
            return model;
        }
        #endregion

        #region Init
        /// <summary>
        /// Checks settings, key and file server key in that order, so each assertion can
        /// dereference the one before it.
        /// </summary>
        protected virtual void Initialize()
        {
            Assertion.NotNull(_fileServerSettings, () => _fileServerSettings);
            Assertion.NotNull(
                _fileServerSettings.SettingsKey, 
                () => _fileServerSettings.SettingsKey);
            Assertion.NotNull(
                _fileServerSettings.SettingsKey.FileServerKey, 
                () => _fileServerSettings.SettingsKey.FileServerKey);
            Key = _fileServerSettings.SettingsKey.FileServerKey;

            // Share
            Share = new UncName(_fileServerSettings.Share!, true);
            // Failing here stops the model from being returned, so a created model always has a
            // valid share and root folder.
            if (!Share.IsValid) throw new ArgumentException(string.Format(
                "The share '{0}' is not valid. {1}",
                _fileServerSettings.Share,
                Share.ErrorMessage));

            // Root folder
            RootFolder = new LocalPathName(_fileServerSettings.RootFolder, true);
            if (!RootFolder.IsValid) throw new ArgumentException(string.Format(
                "The root folder '{0}' is not valid. {1}", 
                _fileServerSettings.RootFolder,
                RootFolder.ErrorMessage));
        }
        #endregion

        #region GetPath
        /// <summary>
        /// Gets the full test package path for this instance on the file server.
        /// </summary>
        public string GetFullPath()
        {
            // A local share goes through the local root folder rather than the UNC path; otherwise
            // the share is used.
            var path = IsOnLocalHost ? RootFolder.ToString() : Share!.ToString();
            // The module name comes from the current test module settings, so the same model gives
            // different paths in different modules.
            return Path.Combine(path, TestModuleSettings.Current.ModuleName);
        }

        /// <summary>
        /// Gets the full test package path for the named package on the file server.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        public string GetFullPathFor(string packageName)
        {
            // Blank names are rejected up front, so they never reach Path.Combine.
            Assertion.NotNullOrWhiteSpace(packageName, () => packageName);
            var path = IsOnLocalHost ? RootFolder.ToString() : Share!.ToString();
            return Path.Combine(path, TestModuleSettings.Current.ModuleName, packageName);
        }

        /// <summary>
        /// Gets the full test package path for the named package's method on the file server.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="methodName">Name of the test method.</param>
        public string GetFullPathFor(string packageName, string methodName)
        {
            // Both parts are checked before any path is built.
            Assertion.NotNullOrWhiteSpace(packageName, () => packageName);
            Assertion.NotNullOrWhiteSpace(methodName, () => methodName);
            var path = IsOnLocalHost ? RootFolder.ToString() : Share!.ToString();
            // Example: share \\srv\art, module M, package P, method T gives \\srv\art\M\P\T.
            return Path.Combine(path, TestModuleSettings.Current.ModuleName, packageName, methodName);
        }

        #endregion
    }
}
