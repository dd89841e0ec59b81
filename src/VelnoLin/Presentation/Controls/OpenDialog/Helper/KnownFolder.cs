using Microsoft.Win32;
using System.Windows.Controls;
using Shell32;
using System.Windows.Shell;
using System.Windows;

namespace VelnoLin.Presentation.Controls.OpenDialog.Helper
{
    /// <summary>
    /// Standard user folders that can be offered by the open dialog helper.
    /// </summary>
    public enum KnownFolder
    {
        /// <summary>
        /// Kontakte.
        /// </summary>
        Contacts,

        /// <summary>
        /// Arbeitsfläche.
        /// </summary>
        Desktop,

        /// <summary>
        /// Dokumente.
        /// </summary>
        Documents,

        /// <summary>
        /// Downloads
        /// </summary>
        Downloads,

        /// <summary>
        /// Favoriten
        /// </summary>
        Favorites,

        /// <summary>
        /// Links
        /// </summary>
        Links,

        /// <summary>
        /// Musik
        /// </summary>
        Music,

        /// <summary>
        /// Bilder
        /// </summary>
        Pictures,

        SavedGames,

        SavedSearches,

        Videos,
    }
}
