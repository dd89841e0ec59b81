namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    using System.IO;
    using System.Linq;
    using System.Web;
    using AppServices.V2.Types.PrivateStorage;

    /// <summary>
    ///     Stellt statische Methoden für die Konvertierung der FileInfo's und DirectoryInfo's bereit.
    /// </summary>
    /// <seealso cref="DirectoryInfo" />
    internal class DirectoryListConverter
    {
        private readonly DirectoryInfo _directoryInfo;
        private readonly string _baseAddress;

        /// <summary>
        ///     Konstruktor.
        /// </summary>
        /// <param name="directoryInfo">Gibt Informationen über ein Verzeichnis.</param>
        /// <param name="baseAddress">Die Basisadresse des Verzeichnisses wird gesetzt.</param>
        public DirectoryListConverter(DirectoryInfo directoryInfo, string baseAddress)
        {
            _directoryInfo = directoryInfo;
            _baseAddress = baseAddress;
        }

        /// <summary>
        ///     Konvertiert das übergebene DirectoryInfo-Object zu einem App-Service-DirectoryList.
        /// </summary>
        /// <returns>Die konvertiert App-Service-DirectoryList-DTO-Instanz.</returns>
        public DirectoryList ToDirectoryList()
        {
            // The root is listed with an empty name, so child paths start with "/", for example
            // "/sub/deeper".
            return ToDirectoryList(_directoryInfo, string.Empty);
        }

        /// <summary>
        ///     Konvertiert die DirectoryInfo zu einer App-Service-DirectoryList und gibt es zurück
        /// </summary>
        /// <param name="directoryInfo">Gibt Informationen über ein Verzeichnis.</param>
        /// <param name="relativePath">Der relative Pfad des Verzeichnisses.</param>
        /// <param name="depth">Die maximale Iterationstiefe des Aufrufes.</param>
        /// <returns>Die konvertiert App-Service-DirectoryList-DTO mit den Informationen der DirectoryInfo.</returns>
        private DirectoryList ToDirectoryList(DirectoryInfo directoryInfo, string relativePath, int depth = 0)
        {
            // Recursion stops below depth 7: deeper directories appear as an empty list with no
            // name, directories or files, so very deep trees are cut off silently.
            if (depth > 7)
            {
                //pre vent stack overflow
                return new DirectoryList();
            }

            return new DirectoryList
                   {
                       Name = relativePath,
                       Directories = directoryInfo.GetDirectories()
                                                  .Select(it => ToDirectoryList(it, relativePath + "/" + it.Name, depth + 1))
                                                  .ToArray(),
                       Files = directoryInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                            .Select(it => ToFileInfo(it, relativePath))
                                            .ToArray()
                   };
        }

        /// <summary>
        ///     Konvertiert die Eigenschaften der FileInfo zu einem App-Service-FileInfo.
        /// </summary>
        /// <param name="that">FileInfo aus der der Dateinamen und der absolute Dateipfad entnommen wird.</param>
        /// <param name="relativePath">Der relative Pfad der Datei.</param>
        /// <returns>Die konvertiert App-Service-FileInfo-DTO mit den Dateinamen und dem absoluten Datei-URL.</returns>
        private Types.PrivateStorage.FileInfo ToFileInfo(System.IO.FileInfo that, string relativePath)
        {
            return new Types.PrivateStorage.FileInfo
                   {
                       CreationTime = that.CreationTime,
                       Name = that.Name,
                       SizeInBytes = that.Length,
                       GetUrl = _baseAddress + string.Join("/", relativePath.Split('/').Select(s => System.Uri.EscapeDataString(s))) + "/" + System.Uri.EscapeDataString(that.Name)
                   };
        }
    }
}
