namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Factory class for creating UNC names and local path names.
    /// </summary>
    public abstract class LocationNameFactory
    {
        /// <summary>
        /// Create a valid UNC name, or a local path name. 
        /// </summary>
        /// <param name="uncOrLocalPath">The UNC name or local path.</param>
        /// <param name="isFolder">If set to TRUE indicates that the object identified by <paramref name="uncOrLocalPath"/>
        /// is a folder.</param>
        /// <exception cref="InvalidLocationNameException">Thrown if <paramref name="uncOrLocalPath"/>
        /// does not identify a valid UNC name or local drive path.</exception>
        /// <returns>Either a valid UNC name, or a local path name.</returns>
        public static ILocationName CreateValidLocationName(string uncOrLocalPath, bool isFolder = false)
        {
            // Throws only when neither a UNC name nor a local path could be built; the error
            // message is set on every false result, so the throw always carries text.
            if (DoCreateValidLocationNameOrDefault(uncOrLocalPath, isFolder,
                out var locationName, out var errorMessage))
            {
                return locationName!;
            }

            throw new InvalidLocationNameException(errorMessage!);
        }

        /// <summary>
        /// Create a valid UNC name, or a local path name. 
        /// </summary>
        /// <param name="uncOrLocalPath">The UNC name or local path.</param>
        /// <param name="isFolder">If set to TRUE indicates that the object identified by <paramref name="uncOrLocalPath"/>
        /// is a folder.</param>
        /// <param name="errorMessage">Set to NULL, or to an error message if the call failed. </param>
        /// <returns>Either a valid UNC name or local path name or NULL if <paramref name="uncOrLocalPath"/> does not identify a
        /// valid UNC name or local path name.</returns>
        public static ILocationName? CreateValidLocationNameOrDefault(string uncOrLocalPath, bool isFolder,
            out string? errorMessage)
        {
            // Keeps the same contract as the Try method but folds failure into a null result,
            // leaving the caller only the error message to tell why.
            return DoCreateValidLocationNameOrDefault(uncOrLocalPath, isFolder, out var locationName,
                out errorMessage)
                ? locationName
                : default;
        }

        /// <summary>
        /// Try to create a valid UNC name or a local path name.
        /// </summary>
        /// <param name="uncOrLocalPath">The UNC name or local path.</param>
        /// <param name="isFolder">If set to TRUE indicates that the object identified by <paramref name="uncOrLocalPath"/>
        /// is a folder.</param>
        /// <param name="locationName">Set to NULL, or to a valid UNC name or local path, if the call was successful.</param>
        /// <param name="errorMessage">Set to NULL, or to an error message if the call failed. </param>
        /// <returns>TRUE if a valid UNC name or valid local path name could be created, FALSE otherwise.</returns>
        public static bool TryCreateValidLocationName(string uncOrLocalPath, bool isFolder, 
            out ILocationName? locationName, out string? errorMessage)
        {
            return DoCreateValidLocationNameOrDefault(uncOrLocalPath, isFolder, out locationName,
                out errorMessage);
        }

        /// <summary>
        /// The parameter is typed object but is cast to string below, so any non-string argument
        /// throws InvalidCastException instead of producing an error message.
        /// </summary>
        private static bool DoCreateValidLocationNameOrDefault(object name, bool isFolder,
            out ILocationName? locationName, out string? errorMessage)
        {
            UncName? uncName;
            LocalPathName? localPathName;

            errorMessage = default;
            locationName = default;

            {
                // UNC is tried first, so an input that both UncName and LocalPathName would accept
                // always comes back as a UncName.
                uncName = new UncName((string) name, isFolder);
            }

            if (uncName!.IsValid)
            {
                locationName = uncName!;
                return true;
            }

            {
                // Reached only when the UNC attempt is not valid; the UNC result is dropped, not
                // returned, when the local path wins.
                localPathName = new LocalPathName((string) name, isFolder);
            }

            if (localPathName!.IsValid)
            {
                locationName = localPathName!;
                return true;
            }

            {
                // The message names the input but not which check rejected it, because neither the
                // UNC nor the local-path failure reason is kept.
                errorMessage = "Create valid local name '" + name + "' failed.";
            }

            return false;
        }
    }
}
