using System;
using System.IO;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Tools.Extensions.IO;

/// <summary>Contains various useful tools related to managing folders.</summary>
public abstract class FolderManager
{
    /// <summary>
    /// Gets user profile folder path.
    /// </summary>
    /// <param name="folderName">Folder name.</param>
    /// <returns>Path to user profile folder.</returns>
    public static string ProvideUserProfileFolder(string folderName)
    {
        // A null or empty name is rejected first; without this Path.Combine would return the
        // profile folder itself.
        Assertion.NotNullOrEmpty(folderName, () => folderName);

        // Get user profile folder.
        var userProfileFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);   // Something like: C:\Users\[username].

        // Build path.
        var localAppDataFolder = Path.Combine(userProfileFolder, folderName);

        // Create folder if not created before.
        if (!Directory.Exists(localAppDataFolder))
            Directory.CreateDirectory(localAppDataFolder);

        // The same name always maps to the same folder, so repeated calls are cheap once it
        // exists.
        return localAppDataFolder;
    }

    /// <summary>
    /// Gets local AppData folder path.
    /// </summary>
    /// <param name="folderName">Folder name. E.g: NAppUpdater</param>
    /// <returns>Path to local AppData folder.</returns>
    public static string ProvideUserLocalApplicationDataFolder(string folderName)
    {
        // A name holding separators, such as "A\B", creates nested folders, since CreateDirectory
        // builds every level.
        Assertion.NotNullOrEmpty(folderName, () => folderName);

        // Get local appdata folder.
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        // Build path.
        var localAppDataFolder = Path.Combine(localAppData, folderName);

        // Create folder if not created before.
        if (!Directory.Exists(localAppDataFolder))
            Directory.CreateDirectory(localAppDataFolder);

        return localAppDataFolder;
    }

    /// <summary>
    /// Gets users temp folder path and creates it if it doesn't exists.
    /// </summary>
    /// <param name="folderName">Folder name.</param>
    /// <returns>Temp folder path of user and creates folder if it doesn't exists.</returns>
    public static string ProvideUserTempFolder(string folderName)
    {
        Assertion.NotNullOrEmpty(folderName, () => folderName);

        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The path is built by hand as LocalApplicationData\Temp rather than taken from
        // Path.GetTempPath, so it ignores the TEMP and TMP variables.
        var tempPath = Path.Combine(localAppData, "Temp", folderName);

        // CreateDirectory also makes any missing parent folders, so a missing Temp folder under
        // local app data is created too.
        if (!Directory.Exists(tempPath))
            Directory.CreateDirectory(tempPath);

        return tempPath;
    }
}
