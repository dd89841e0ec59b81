using System;
using System.IO;

namespace VelnoLin.Presentation.Controls.OpenDialog.Helper
{
    /// <summary>
    /// Paths of the user's standard folders.
    /// </summary>
    public static class KnownFolders
    {
        /// <summary>
        /// The folder the system names for it, else the folder of that name in the user's profile.
        /// </summary>
        public static string GetPath(KnownFolder knownFolder)
        {
            switch (knownFolder)
            {
                case KnownFolder.Desktop:
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case KnownFolder.Documents:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case KnownFolder.Favorites:
                    return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                case KnownFolder.Music:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                case KnownFolder.Pictures:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                case KnownFolder.Videos:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                case KnownFolder.SavedGames:
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Saved Games");
                case KnownFolder.SavedSearches:
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Searches");
                default:
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), knownFolder.ToString());
            }
        }
    }
}
